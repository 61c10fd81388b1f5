/*
 * Raises OnElapsed about once per second with the real time measured since the last raise. Init
 * sets TimeSpanForOneSecond, creates the stopwatch and registers a 1000 ms callback with
 * SolriVio.Base.Timer. Each callback reads the stopwatch and restarts it only after the event
 * fires.
 */
using System;
using System.Diagnostics;
using System.Timers;
using SolriVio.Base;

namespace SolriVio.Client
{
    /// <summary>
    /// 客户端计时器
    /// </summary>
    public sealed class TimerCore
    {
        /// <summary>
        /// 单件
        /// </summary>
        private static readonly TimerCore instance = new TimerCore();

        /// <summary>
        /// 取得<see cref="TimerCore"/>单件
        /// </summary>
        public static TimerCore Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// 时间段
        /// </summary>
        public System.TimeSpan TimeSpanForOneSecond
        {
            get;
            private set;
        }

        /// <summary>
        /// 1秒钟计时器
        /// </summary>
        private Stopwatch stopwatch;

        /// <summary>
        /// 计时器走过一秒钟时调用
        /// </summary>
        public event Action<System.TimeSpan> OnElapsed;

        private TimerCore()
        {
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            TimeSpanForOneSecond = System.TimeSpan.FromSeconds(1);
            stopwatch = new Stopwatch();
            startTimer();
        }

        /// <summary>
        /// 启动计时器
        /// </summary>
        private void startTimer()
        {
            stopwatch.Start();
            SolriVio.Base.Timer.SetTimer(1000, (s, e) =>
            {
                System.TimeSpan elapsedTimeSpan = stopwatch.Elapsed;
                // Rounding lets a tick that arrives slightly early still count: 0.6 s rounds to 1
                // and fires, while 0.4 s rounds to 0 and is skipped until the next callback, whose
                // elapsed time then includes it.
                int totalSeconds = (int)Math.Round(elapsedTimeSpan.TotalSeconds);
                if (totalSeconds >= 1)
                {
                    if (OnElapsed != null)
                    {
                        OnElapsed(elapsedTimeSpan);
                    }
                    // Reset then Start begins the next interval at zero, so subscribers receive
                    // the actual span, such as 1.02 s, rather than a fixed second.
                    stopwatch.Reset();
                    stopwatch.Start();
                }
            }, true);
        }
    }
}
