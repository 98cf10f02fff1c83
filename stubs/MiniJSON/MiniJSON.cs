// Replacement for the MiniJSON class, outside code that no package registry serves: a small JSON
// reader written from what the project's callers expect of it.
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// Objects decode to Hashtable, arrays to ArrayList, whole numbers that fit to int, other numbers to
/// double, and strings, bools and null as they are. Text that is not JSON gives null.
/// </summary>
public class MiniJSON
{
    readonly string _json;
    int _at;

    MiniJSON(string json)
    {
        _json = json;
    }

    public static object JsonDecode(string json)
    {
        if (json == null)
            return null;
        var parser = new MiniJSON(json);
        try
        {
            var value = parser.ParseValue();
            parser.SkipSpace();
            return parser._at == json.Length ? value : null;
        }
        catch (System.FormatException)
        {
            return null;
        }
        catch (System.IndexOutOfRangeException)
        {
            return null;
        }
    }

    void SkipSpace()
    {
        while (_at < _json.Length && char.IsWhiteSpace(_json[_at]))
            _at++;
    }

    void Expect(char c)
    {
        SkipSpace();
        if (_json[_at] != c)
            throw new System.FormatException("expected " + c + " at " + _at);
        _at++;
    }

    object ParseValue()
    {
        SkipSpace();
        char c = _json[_at];
        if (c == '{')
            return ParseObject();
        if (c == '[')
            return ParseArray();
        if (c == '"')
            return ParseString();
        if (c == '-' || char.IsDigit(c))
            return ParseNumber();
        foreach (var word in new[] { "true", "false", "null" })
        {
            if (string.CompareOrdinal(_json, _at, word, 0, word.Length) == 0)
            {
                _at += word.Length;
                return word == "null" ? null : (object)(word == "true");
            }
        }
        throw new System.FormatException("unexpected " + c + " at " + _at);
    }

    Hashtable ParseObject()
    {
        var table = new Hashtable();
        Expect('{');
        SkipSpace();
        if (_json[_at] == '}')
        {
            _at++;
            return table;
        }
        while (true)
        {
            SkipSpace();
            var key = ParseString();
            Expect(':');
            table[key] = ParseValue();
            SkipSpace();
            if (_json[_at++] == '}')
                return table;
            if (_json[_at - 1] != ',')
                throw new System.FormatException("expected , or } at " + _at);
        }
    }

    ArrayList ParseArray()
    {
        var list = new ArrayList();
        Expect('[');
        SkipSpace();
        if (_json[_at] == ']')
        {
            _at++;
            return list;
        }
        while (true)
        {
            list.Add(ParseValue());
            SkipSpace();
            if (_json[_at++] == ']')
                return list;
            if (_json[_at - 1] != ',')
                throw new System.FormatException("expected , or ] at " + _at);
        }
    }

    string ParseString()
    {
        if (_json[_at] != '"')
            throw new System.FormatException("expected string at " + _at);
        _at++;
        var sb = new StringBuilder();
        while (true)
        {
            char c = _json[_at++];
            if (c == '"')
                return sb.ToString();
            if (c != '\\')
            {
                sb.Append(c);
                continue;
            }
            c = _json[_at++];
            switch (c)
            {
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'u':
                    sb.Append((char)int.Parse(_json.Substring(_at, 4), NumberStyles.HexNumber));
                    _at += 4;
                    break;
                default: sb.Append(c); break;
            }
        }
    }

    object ParseNumber()
    {
        int start = _at;
        while (_at < _json.Length && "+-.eE0123456789".IndexOf(_json[_at]) >= 0)
            _at++;
        var text = _json.Substring(start, _at - start);
        int whole;
        if (int.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
            return whole;
        return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
