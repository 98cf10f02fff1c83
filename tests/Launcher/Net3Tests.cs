/*
 * Checks the Net3 binary protocol against a schema that TestProtocolBuffer.onInit builds from
 * JSON. The main test encodes a Hashtable, reads back the leading message id and decodes the rest
 * from that offset. It then compares both tables through a canonical string and checks that
 * truncated input fails. The other two tests round-trip single 7-bit and two-int integers and
 * check which values the writer accepts or rejects.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using Net3;
using Xunit;

public class Net3Tests
{
	/// <summary>
	/// Builds an order-independent text form of a decoded value so two Hashtables can be compared
	/// with Assert.Equal. Map entries are sorted as strings, and list order is kept as it is.
	/// </summary>
	static string D(object o)
	{
		if (o is IDictionary d) return "{" + string.Join(",", d.Keys.Cast<object>().Select(k => D(k) + ":" + D(d[k])).OrderBy(s => s)) + "}";
		if (o is IList l) return "[" + string.Join(",", l.Cast<object>().Select(D)) + "]";
		// Each leaf carries its runtime type name. For example, "req" renders as "Int64
		// -123456789012", so a decoded value must return with the same CLR type as the one
		// encoded, not just the same number.
		return o.GetType().Name + " " + o;
	}

	[Fact]
	public void MessageRoundTrip()
	{
		// array message Pair: pair has all its required fields, few only the first
		// optionals: miss, opt, o2..o8 absent, o9 present (bit 1 of mask byte 1)
		var opts = string.Join(",", Enumerable.Range(2, 8).Select(i => "[" + (20 + i) + ",\"o" + i + "\",1,0,0,4]"));
		// Full names 7102 as m_parent, so the inherited field "b" from Base is encoded and decoded
		// alongside Full's own fields.
		TestProtocolBuffer.onInit("{\"time\":3,\"packages\":[{\"m_name\":\"lt\",\"m_filePath\":\"x\",\"m_msgs\":["
			+ "{\"m_name\":\"In\",\"m_id\":7101,\"m_fields\":[[1,\"v\",0,0,0,4]]},"
			+ "{\"m_name\":\"Pair\",\"m_id\":7104,\"m_array\":1,\"m_fields\":[[1,\"key\",0,0,0,7],[2,\"n\",0,0,0,4]]},"
			+ "{\"m_name\":\"Base\",\"m_id\":7102,\"m_fields\":[[1,\"b\",0,0,0,7]]},"
			+ "{\"m_name\":\"Full\",\"m_id\":7103,\"m_parent\":7102,\"m_fields\":[[1,\"req\",0,0,0,5],[2,\"miss\",1,0,0,4],[3,\"opt\",1,0,0,7],"
			+ opts + ",[4,\"arr\",0,3,0,4],[5,\"ih\",0,1,0,7],[6,\"sh\",0,2,0,17],[7,\"ha\",0,2,3,4],[8,\"ah\",0,3,1,16],[9,\"u\",0,0,0,9,7101],[10,\"t\",0,0,0,0],[11,\"pair\",0,0,0,9,7104],[12,\"few\",0,0,0,9,7104],[13,\"i8\",0,0,0,1],[14,\"n8\",0,0,0,1],[15,\"f00\",0,0,0,6]]}]}]}");
		var pb = TestProtocolBuffer.instance();
		// Messages are looked up by package name plus message name, here "lt" and "Full".
		var msg = pb.getMessageByName("lt.Full");
		var ht = new Hashtable
		{
			{ "b", "base" }, { "req", -123456789012L }, { "opt", "o" }, { "o9", 9 }, { "arr", new ArrayList { 1, -2, 300 } },
			{ "ih", new Hashtable { { 5L, "x" }, { -7L, "y" } } }, { "sh", new Hashtable { { "k", 1.5 } } },
			{ "ha", new Hashtable { { "a", new ArrayList { 1, 2 } }, { "e", new ArrayList() } } },
			{ "ah", new ArrayList { new Hashtable { { 3L, 0.25f } } } }, { "u", new Hashtable { { "v", -9 } } }, { "t", true },
			{ "pair", new ArrayList { "key", 9 } }, { "few", new ArrayList { "k" } }, { "i8", 200 }, { "n8", -1 }, { "f00", 2.1f },
		};
		var ms = new MemoryStream();
		pb.encode(msg, ht, new BinaryWriterEx(ms, Encoding.UTF8));
		var bytes = ms.ToArray();
		var r = new TestBinaryReaderEx(new MemoryStream(bytes), Encoding.UTF8);
		// encode writes the message id first as a 7-bit int, so the body starts after it.
		Assert.Equal(7103, r.Read7BitInt());
		// decode advances offset through the ref parameter, so it must be reset to start before
		// each decode.
		int start = (int)r.BaseStream.Position, offset = start;
		Assert.Equal(3, TestProtocolBuffer.VERSION);
		Assert.Equal(D(ht), D(pb.decode(msg, bytes, ref offset)));
		// The first decode must consume every encoded byte.
		Assert.Equal(bytes.Length, offset);
		// Dropping the last two bytes makes decode return null rather than throw, with offset left
		// at the end of the shortened buffer.
		var cut = bytes.Take(bytes.Length - 2).ToArray();
		offset = start;
		Assert.Null(pb.decode(msg, cut, ref offset));
		Assert.Equal(cut.Length, offset);
	}

	[Theory]
	[InlineData(64L)]
	[InlineData(-65L)]
	[InlineData(1L << 55)]
	[InlineData(-(1L << 56))]
	public void Int64RoundTrip(long v)
	{
		var ms = new MemoryStream();
		var w = new BinaryWriterEx(ms, Encoding.UTF8);
		w.Write7BitInt64(v);
		// The trailing byte checks that Read7BitInt64 consumes exactly the bytes that were
		// written, no more.
		w.Write((byte)42);
		var r = new TestBinaryReaderEx(new MemoryStream(ms.ToArray()), Encoding.UTF8);
		Assert.Equal((v, (byte)42), (r.Read7BitInt64(), r.ReadByte()));
	}

	[Fact]
	public void IntLimits()
	{
		var ms = new MemoryStream();
		var w = new BinaryWriterEx(ms, Encoding.UTF8);
		w.Write7BitInt(268435455);
		w.writeLongAs2int(-5);
		w.writeLongAs2int(1L << 40);
		Assert.ThrowsAny<System.Exception>(() => w.Write7BitInt(-1));
		Assert.ThrowsAny<System.Exception>(() => w.Write7BitInt(268435456));
		Assert.ThrowsAny<System.Exception>(() => w.Write7BitInt64(1L << 56));
		var r = new TestBinaryReaderEx(new MemoryStream(ms.ToArray()), Encoding.UTF8);
		// writeLongAs2int must also round-trip a negative value and one wider than 32 bits.
		Assert.Equal((268435455, -5L, 1L << 40), (r.Read7BitInt(), r.readLongBy2int(), r.readLongBy2int()));
	}
}
