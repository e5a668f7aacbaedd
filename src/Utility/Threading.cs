using System;
using System.Threading;

namespace Utility
{
    /// <summary>
    /// Runs actions on threads of their own
    /// </summary>
    public static class Threading
    {
        /// <summary>
        /// Runs the action on a new background thread and returns at once
        /// </summary>
        public static void ThreadedExecution(Action action)
        {
            Start(new Thread(() => action()));
        }

        /// <summary>
        /// Runs the action on a new background thread of the given name and returns at once
        /// </summary>
        public static void ThreadedExecution(Action action, string name)
        {
            Start(new Thread(() => action()) { Name = name });
        }

        /// <summary>
        /// Runs the action on a new background thread of the given stack size and returns at once
        /// </summary>
        public static void ThreadedExecution(Action action, int maxStackSize)
        {
            Start(new Thread(() => action(), maxStackSize));
        }

        private static void Start(Thread thread)
        {
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
