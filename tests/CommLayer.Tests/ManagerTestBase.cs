/*
 * Every test uses the CommunicationManager.Instance singleton, so the assembly attribute turns off
 * parallel test runs. xUnit calls Dispose after each test, which stops services and resets the
 * instance. The next test class instance then picks up a fresh manager through the Manager
 * initialiser.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CommLayerInterface;
using Stubs;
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

        /// <summary>
        /// The arguments are interface/port pairs; for example, ("DALI USB", "COM3") adds one
        /// entry. Calling it with no arguments gives a device with no interfaces.
        /// </summary>
        protected static InterfaceDeviceStandIn Device(params string[] interfaceAndPort)
        {
            var device = new InterfaceDeviceStandIn();
            for (var i = 0; i < interfaceAndPort.Length; i += 2)
            {
                device.Interfaces.Add(new KeyValuePair<string, string>(interfaceAndPort[i], interfaceAndPort[i + 1]));
            }

            return device;
        }

        /// <summary>
        /// Switching makes the layer current, then it connects. The result of Connect is not
        /// checked here.
        /// </summary>
        protected ICommunicationLayer InitConnected(CommType type, InterfaceDeviceStandIn device)
        {
            Manager.InitProtocol(type, device);
            var layer = Manager.SwitchToProtocol(type);
            layer.Connect();
            return layer;
        }

        protected static T Await<T>(TaskCompletionSource<T> source)
        {
            // Fails the test after Timeout instead of hanging. Result is then read from a task
            // that has already completed.
            Assert.True(source.Task.Wait(Timeout), "no answer in time");
            return source.Task.Result;
        }
    }
}
