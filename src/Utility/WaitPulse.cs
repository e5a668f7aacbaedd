using System.Threading;

namespace Utility
{
    /// <summary>
    /// Lets a thread wait for a pulse; a pulse given while nobody waits is kept for the next wait
    /// </summary>
    public class WaitPulse
    {
        private readonly AutoResetEvent _pulse = new AutoResetEvent(false);

        /// <summary>
        /// Blocks until the next pulse, or returns at once for a pulse that is kept
        /// </summary>
        public void Wait()
        {
            _pulse.WaitOne();
        }

        /// <summary>
        /// Wakes a waiting thread, or keeps the pulse for the next wait
        /// </summary>
        public void Pulse()
        {
            _pulse.Set();
        }
    }
}
