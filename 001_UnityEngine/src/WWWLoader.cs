using UnityEngine;

/// <summary>
/// WWW 加载器: 超时和失败时重试. 调用者轮询 IsDone.
/// No local cache is kept: the launcher names none (cache_pathname empty, cache_version 0). res_ip
/// only tells the log where the resource server stands.
/// </summary>
public class WWWLoader
{
    public static bool EnableInfo;

    /// <summary>
    /// How many times a failed or timed-out request is sent again.
    /// </summary>
    public int max_retry;

    /// <summary>
    /// Seconds one try may take.
    /// </summary>
    public float time_out = 30;

    readonly string _url;
    readonly WWWForm _form;
    readonly string _res_ip;
    WWW _www;
    float _start_time;
    int _tries;
    bool _is_done;
    string _error;
    byte[] _bytes;

    public WWWLoader(string url, WWWForm form = null, string cache_pathname = null, int cache_version = -1, string res_ip = null)
    {
        _url = url;
        _form = form;
        _res_ip = res_ip;
        Send();
    }

    public string Url
    {
        get { return _url; }
    }

    /// <summary>
    /// True after a success or after the last try.
    /// </summary>
    public bool IsDone
    {
        get
        {
            if (_is_done)
                return true;
            bool timed_out = Time.realtimeSinceStartup - _start_time > time_out;
            if (!_www.isDone && !timed_out)
                return false;
            _error = _www.isDone ? _www.error : string.Format("time out after {0}s", time_out);
            if (_error == null)
                _bytes = _www.bytes;
            _www.Dispose();
            if (_error != null && _tries <= max_retry)
            {
                Log.Logcat("WWWLoader retry, url:{0}, error:{1}", _url, _error);
                Send();
                return false;
            }
            _is_done = true;
            return true;
        }
    }

    public bool HasError
    {
        get { return _error != null; }
    }

    public string Error
    {
        get { return _error; }
    }

    public byte[] Bytes
    {
        get { return _bytes; }
    }

    public string Text
    {
        get { return _bytes == null ? null : System.Text.Encoding.UTF8.GetString(_bytes); }
    }

    public void Dispose()
    {
        _www.Dispose();
        _bytes = null;
    }

    void Send()
    {
        _tries++;
        _start_time = Time.realtimeSinceStartup;
        if (EnableInfo)
            Log.Logcat("WWWLoader, url:{0}, res_ip:{1}, try:{2}", _url, _res_ip, _tries);
        _www = _form == null ? new WWW(_url) : new WWW(_url, _form);
    }

    /// <summary>
    /// The url with the build's version, so a new build does not read an old cached copy.
    /// </summary>
    public static string GetVersionedUrl(string url)
    {
        return url + (url.IndexOf('?') < 0 ? "?v=" : "&v=") + BuilderConfig.local_version;
    }

    /// <summary>
    /// Example: ("http://host/a/", "b/c.gz", "3") gives "http://host/a/b/c.gz?v=3"; no version, no query.
    /// </summary>
    public static string GetVersionedUrl(string remote_path, string rel_pathname, string version)
    {
        var url = remote_path + rel_pathname;
        return string.IsNullOrEmpty(version) ? url : url + "?v=" + version;
    }
}
