/*
 * Keeps screen and timing state in static fields: a resolution cap for tall screens, the
 * wall-clock time taken when AppTime.Update runs, and a frame's start time and time budget set
 * when FrameTime.StartFrame runs.
 */
using System;
using UnityEngine;

namespace DORDADEX.Framework
{
    public static class ScreenUtils0
    {
        const int MAX_HEIGHT = 1080;

        /// <summary>
        /// Screens taller than 1080 pixels render at 1080 lines, keeping the aspect ratio.
        /// </summary>
        public static void OptimizeResolution()
        {
            // Width is multiplied before the divide so integer math keeps the ratio: 2560x1440
            // gives 2560*1080/1440 = 1920, so 1920x1080 fullscreen.
            if (Screen.height > MAX_HEIGHT)
                Screen.SetResolution(Screen.width * MAX_HEIGHT / Screen.height, MAX_HEIGHT, true);
        }
    }

    /// <summary>
    /// 系统的当前时间, 每帧更新一次.
    /// </summary>
    public static class AppTime
    {
        static DateTime _now;

        public static void Update()
        {
            _now = DateTime.Now;
        }
    }

    /// <summary>
    /// 每帧的开始时间和预算.
    /// </summary>
    public static class FrameTime
    {
        static float _frame_start;
        static float _frame_budget;

        public static void StartFrame(int target_frame_rate)
        {
            _frame_start = Time.realtimeSinceStartup;
            // A zero or negative rate gives a budget of 0 instead of dividing by zero; 60 gives
            // about 0.0167 seconds.
            _frame_budget = target_frame_rate > 0 ? 1f / target_frame_rate : 0;
        }
    }
}
