/*
 * Runs a subclass's OnThreadRunning on one dedicated thread between Start and Stop. Start creates
 * the thread only while none is recorded, so a repeated Start does nothing until Stop clears it.
 * Stop clears threadRunning and interrupts the thread, so a sleeping loop wakes and sees the flag;
 * the interrupt exception is swallowed inside the thread.
 */
using System;
using System.Threading;

namespace Dalrarel.Tools
{
    /// <summary>
    /// 通用工作线程：Start后在自己的线程上执行OnThreadRunning，threadRunning为false时应当退出
    /// </summary>
    internal abstract class GeneralThread : IDisposable
    {
        /// <summary>
        /// The field is volatile, so the loop in OnThreadRunning sees Stop's write without a lock.
        /// </summary>
        protected volatile bool threadRunning;
        private Thread thread;

        /// <summary>
        /// 线程启动前调用，可以决定是否为后台线程
        /// </summary>
        protected virtual void OnBeforeThreadStart(ref bool runAsBackgroundThread)
        {
        }

        /// <summary>
        /// 线程的主体
        /// </summary>
        protected abstract void OnThreadRunning();

        internal void Start()
        {
            if (thread != null)
                return;
            bool background = true;
            OnBeforeThreadStart(ref background);
            threadRunning = true;
            thread = new Thread(() =>
            {
                try
                {
                    OnThreadRunning();
                }
                catch (ThreadInterruptedException) { }
            });
            thread.IsBackground = background;
            thread.Start();
        }

        /// <summary>
        /// 通知线程结束，并唤醒它的休眠
        /// </summary>
        internal void Stop()
        {
            threadRunning = false;
            Thread t = thread;
            thread = null;
            // A thread that calls Stop on itself only has the flag cleared and leaves its loop on
            // its own.
            if (t != null && t != Thread.CurrentThread)
            {
                t.Interrupt();
            }
        }

        public virtual void Dispose()
        {
            Stop();
        }
    }
}
