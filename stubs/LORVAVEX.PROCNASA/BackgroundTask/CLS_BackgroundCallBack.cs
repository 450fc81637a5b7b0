// Stand-in for LORVAVEX.PROCNASA.BackgroundTask.CLS_BackgroundCallBack of the maker's framework:
// runs a job on its own thread, lets the caller abort it, and carries the job's progress events.
using System;
using System.Threading;

namespace LORVAVEX.PROCNASA.BackgroundTask
{
    public class CLS_BackgroundCallBack
    {
        private Thread RunningThread;

        /// <summary>
        /// Se dispara con cada avance que reporta el proceso en segundo plano.
        /// </summary>
        public event EventHandler<CLS_BackgroundResponseInfo> OnEventFired;

        public void RunMethod(Thread Method)
        {
            RunningThread = Method;
            RunningThread.IsBackground = true;
            RunningThread.Start();
        }

        public void Abort()
        {
            if (RunningThread != null && RunningThread.IsAlive)
            {
                RunningThread.Abort();
            }
        }

        public void FireEvent(CLS_BackgroundResponseInfo ResponseInfo)
        {
            OnEventFired?.Invoke(this, ResponseInfo);
        }
    }
}
