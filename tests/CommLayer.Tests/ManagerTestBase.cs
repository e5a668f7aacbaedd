using System;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CommLayer.Tests
{
    /// <summary>
    /// Gives each test the shared communication manager and resets it afterwards
    /// </summary>
    public abstract class ManagerTestBase : IDisposable
    {
        protected static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        protected ICommunicationManager Manager { get; } = CommunicationManager.Instance;

        public void Dispose()
        {
            Manager.StopServices();
            CommunicationManager.ResetInstance();
        }
    }
}
