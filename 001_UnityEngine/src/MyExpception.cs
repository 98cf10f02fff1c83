using System;
using UnityEngine;

/// <summary>
/// 异常处理: 记录异常并通知界面.
/// </summary>
public static class MyExpception
{
    public static event Action<Exception> OnExceptionEvent;

    /// <summary>
    /// Logs the exception and passes it to OnExceptionEvent. It counts as handled when a listener took
    /// it; otherwise the caller rethrows it.
    /// </summary>
    public static bool HandleException(Exception e)
    {
        Log.LogError(e.ToString());
        var handler = OnExceptionEvent;
        if (handler == null)
            return false;
        handler(e);
        return true;
    }

    /// <summary>
    /// For Application.logMessageReceived: exceptions that reach Unity go to the log file too.
    /// </summary>
    public static void OnLogCallback(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || type == LogType.Assert)
            Log.Write2File(condition + "\n" + stackTrace);
    }
}
