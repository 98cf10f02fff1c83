using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// 日志输出: Unity 的日志, 以及 EnableLog2File 之后的日志文件.
/// </summary>
public static class Log
{
    public static bool EnableInfo;
    public static bool EnableState;
    public static bool EnableNet;
    public static bool EnableMem;

    const int TEMP_LOG_LINES = 20;
    static readonly Queue<string> _temp_log = new Queue<string>();
    static StreamWriter _writer;

    /// <summary>
    /// Lines from now on are also appended to the day's file in dir.
    /// </summary>
    public static void EnableLog2File(string dir)
    {
        if (_writer != null)
            _writer.Dispose();
        var pathname = Path.Combine(dir, "log_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
        _writer = new StreamWriter(pathname, true) { AutoFlush = true };
    }

    public static void Logcat(string fmt, params object[] args)
    {
        var str = Format(fmt, args);
        Write2File(str);
        Debug.Log(str);
    }

    public static void LogError(string fmt, params object[] args)
    {
        var str = Format(fmt, args);
        Write2File(str);
        Debug.LogError(str);
    }

    /// <summary>
    /// The last lines logged, oldest first.
    /// </summary>
    public static string GetTempLog()
    {
        lock (_temp_log)
            return string.Join("\n", _temp_log);
    }

    /// <summary>
    /// Keeps the line for GetTempLog and the log file, without passing it to Unity.
    /// </summary>
    internal static void Write2File(string str)
    {
        var line = DateTime.Now.ToString("HH:mm:ss.fff ") + str;
        lock (_temp_log)
        {
            _temp_log.Enqueue(line);
            if (_temp_log.Count > TEMP_LOG_LINES)
                _temp_log.Dequeue();
            if (_writer != null)
                _writer.WriteLine(line);
        }
    }

    // A message is formatted only when arguments come with it, so text with braces passes as it is.
    static string Format(string fmt, object[] args)
    {
        return args == null || args.Length == 0 ? fmt : string.Format(fmt, args);
    }
}
