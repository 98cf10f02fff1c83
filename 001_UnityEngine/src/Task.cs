using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 登陆器的协程: 每帧由 UpdateAll 推进一步. yield return Task.Call(routine) 先把 routine 执行完再继续.
/// </summary>
public class Task
{
    static readonly List<Task> _running = new List<Task>();

    /// <summary>
    /// Gets an exception thrown by a step; returning true means it was handled. Unhandled ones go to
    /// MyExpception.
    /// </summary>
    public static event Func<Exception, bool> ExceptionHandler;

    readonly bool _catch_exception;
    Stack<IEnumerator> _stack = new Stack<IEnumerator>();

    /// <summary>
    /// With catch_exception false, an exception in a step is thrown on out of UpdateAll.
    /// </summary>
    public Task(bool catch_exception)
    {
        _catch_exception = catch_exception;
    }

    public bool IsRunning
    {
        get { return _stack.Count > 0; }
    }

    /// <summary>
    /// Drops whatever runs now and starts routine from its beginning at the next UpdateAll.
    /// </summary>
    public void Start(IEnumerator routine)
    {
        _stack = new Stack<IEnumerator>();
        _stack.Push(routine);
        if (!_running.Contains(this))
            _running.Add(this);
    }

    public static IEnumerator Call(IEnumerator routine)
    {
        return routine;
    }

    public static void UpdateAll(int ms)
    {
        foreach (var task in _running.ToArray())
        {
            task.Step();
            if (!task.IsRunning)
                _running.Remove(task);
        }
    }

    // Runs until the next plain yield; a routine that is yielded runs inside this one.
    void Step()
    {
        var stack = _stack;
        while (stack.Count > 0)
        {
            var top = stack.Peek();
            bool moved;
            try
            {
                moved = top.MoveNext();
            }
            catch (Exception e)
            {
                stack.Clear();
                if (!_catch_exception)
                    throw;
                var handler = ExceptionHandler;
                if (handler == null || !handler(e))
                    MyExpception.HandleException(e);
                return;
            }
            // Start was called from inside the step: the new routine runs from the next frame.
            if (stack != _stack)
                return;
            if (!moved)
            {
                stack.Pop();
                continue;
            }
            var nested = top.Current as IEnumerator;
            if (nested == null)
                return;
            stack.Push(nested);
        }
    }
}
