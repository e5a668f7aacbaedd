using System;
using System.Collections.Generic;
using System.Threading;
using CommLayer;
using CommLayer.InterfaceProxy;
using CommLayerInterface;
using NetworkLayout;
using Stubs;

namespace Example
{
    /// <summary>
    /// Uses the communication layer as a caller does, with the DALI device stand-in as its driver
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Shared upper bound for every WaitFor: an answer slower than ten seconds ends the program
        /// with a TimeoutException.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        public static void Main()
        {
            var manager = CommunicationManager.Instance;
            // Two simulated devices with distinct random addresses and short addresses 0 and 5;
            // the node used below targets short address 5.
            var driver = new DaliInterfaceDeviceStandIn(new[]
            {
                new SimulatedDaliDevice { RandomAddress = 0x1A2B3C, ShortAddress = 0, SoftwareVersion = "2.4", DeviceType = DeviceInfo.LedDriver, Model = "LD-40" },
                new SimulatedDaliDevice { RandomAddress = 0x0F0E0D, ShortAddress = 5, SoftwareVersion = "1.1", DeviceType = DeviceInfo.Sensor, Model = "PIR-2" }
            });
            driver.Interfaces.Add(new KeyValuePair<string, string>("DALI USB", "COM3"));

            // The driver is registered for DALI first; only then is the DALI layer fetched and
            // connected.
            manager.InitProtocol(CommType.CommTypeDali, driver);
            var layer = manager.SwitchToProtocol(CommType.CommTypeDali);
            layer.Connect();
            var status = layer.GetConnectionStatus();
            Console.WriteLine($"Connection: {status.Status} on {status.Port}");

            var device = new NetworkNode(ProtocolType.Dali) { Address = new DaliAddress(5) };
            CommunicationMessage read = null;
            var readDone = new ManualResetEventSlim();
            // The read uses the same container 1 and position 0 as the write and asks for 3 bytes,
            // the length written. Its callback stores the message before setting the event, so the
            // value is in place when Wait returns.
            manager.DataContainerWrite(device, 1, 0, new byte[] { 10, 20, 30 });
            manager.DataContainerRead(device, 1, 0, 3, m => { read = m; readDone.Set(); });
            WaitFor(readDone, "the read");
            Console.WriteLine($"Data container 1 of device 5 reads: {string.Join(", ", read.Data)}");

            var discover = new DaliDiscoverProxy(manager);
            ScanByShortAddressEventArgs scan = null;
            var scanDone = new ManualResetEventSlim();
            // Subscribed before the scan starts so that an answer raised at once, even on the
            // calling thread, is not missed.
            discover.ScanByShortAddressDone += (s, e) => { scan = e; scanDone.Set(); };
            discover.ScanByShortAddress();
            WaitFor(scanDone, "the scan");
            // The keys of Devices are the short addresses reported by the scan.
            Console.WriteLine($"Short addresses found: {string.Join(", ", scan.DiscoveredDevices.Devices.Keys)}");

            var deviceInfo = new DeviceInfoProxy(manager);
            StringEventArgs version = null;
            var versionDone = new ManualResetEventSlim();
            deviceInfo.SwVersionReturned += (s, e) => { version = e; versionDone.Set(); };
            deviceInfo.GetSoftwareVersion(device);
            WaitFor(versionDone, "the software version");
            Console.WriteLine($"Software version of device 5: {version.Value}");

            manager.StopServices();
        }

        /// <summary>
        /// Throwing on timeout stops the caller from going on to dereference a result that is still
        /// null.
        /// </summary>
        private static void WaitFor(ManualResetEventSlim answered, string what)
        {
            if (!answered.Wait(Timeout))
            {
                throw new TimeoutException($"No answer to {what}");
            }
        }
    }
}
