/*
 * Wraps System.Timers.Timer so that ticks from SetTimer go through the shared PerformHandler,
 * which decides how each callback runs. Constructors are private, so SetTimer is the only way to
 * create one, and it starts the timer immediately.
 */
using System;
using System.Timers;

namespace SolriVio.Base
{
    public class Timer
    {
        private System.Timers.Timer _timer;

        /// <summary>
        /// Must be set before a SetTimer tick fires.
        /// </summary>
        public static Action<Action> PerformHandler { private get; set; }

        /// <summary>
        /// Handlers added here run directly on the timer's thread, bypassing PerformHandler.
        /// </summary>
        public event ElapsedEventHandler Elapsed
        {
            add
            {
                _timer.Elapsed += value;
            }
            remove
            {
                _timer.Elapsed -= value;
            }
        }

        private Timer(double t, ElapsedEventHandler handler)
            : this(t)
        {
            _timer.Elapsed += handler;
        }

        private Timer(double t)
        {
            _timer = new System.Timers.Timer(t);
        }

        public bool AutoReset
        {
            set { _timer.AutoReset = value; }
            get { return _timer.AutoReset; }
        }

        public double Interval
        {
            get { return _timer.Interval; }
            set { _timer.Interval = value; }
        }
        public void Start()
        {
            _timer.Start();
        }

        public void Stop()
        {
            _timer.Stop();
        }

        public void Close()
        {
            _timer.Close();
        }

        /// <summary>
        /// t is in milliseconds; with the default autoReset of false the timer fires once.
        /// </summary>
        public static Timer SetTimer(double t, ElapsedEventHandler handler, bool autoReset = false)
        {
            Timer at = new Timer(t, (s, e) =>
            {
                PerformHandler(() =>
                {
                    handler(s, e);
                });
            });
            at.AutoReset = autoReset;
            at.Start();
            return at;
        }
    }
}
