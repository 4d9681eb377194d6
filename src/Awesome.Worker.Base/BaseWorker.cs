/*
 * Subclasses put their work in Elapsed. Start schedules it on a thread-pool timer, first after one
 * interval and then at every interval. An exception is logged with the worker's name and does not
 * reach the timer thread.
 */
using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base
{
    /// <summary>
    /// Вызывает Elapsed по таймеру, не запуская два вызова одновременно.
    /// </summary>
    public abstract class BaseWorker : IDisposable
    {
        private readonly string _name;
        private readonly TimeSpan _interval;
        private readonly object _elapsedLock = new object();
        private Timer _timer;

        protected BaseWorker(string name, TimeSpan interval)
        {
            _name = name;
            _interval = interval;
        }

        public abstract void Elapsed();

        public void Start()
        {
            _timer = new Timer(_ => OnTimer(), null, _interval, _interval);
        }

        private void OnTimer()
        {
            // TryEnter rather than Enter: a tick that arrives while Elapsed still runs is dropped,
            // not queued, so slow work doesn't pile up threads.
            if (!Monitor.TryEnter(_elapsedLock))
            {
                return;
            }
            try
            {
                Elapsed();
            }
            catch (Exception ex)
            {
                // The exception is logged, and the next tick runs Elapsed again.
                Log.Error(ex, "{WorkerName}: {ErrorMessage}", _name, ex.Message);
            }
            finally
            {
                Monitor.Exit(_elapsedLock);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // _timer is null when Start was never called.
                _timer?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
