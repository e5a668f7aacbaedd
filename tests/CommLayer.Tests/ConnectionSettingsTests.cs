/*
 * Checks how the manager resolves a requested (type, interface, port) tuple against the
 * interface/port pairs each initialised handler reports. The first test also checks that only
 * handlers reporting interfaces count as connected.
 */
using System;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class ConnectionSettingsTests : ManagerTestBase
    {
        [Fact]
        public void RequestedInterfaceAndPortAreTakenWhereFound()
        {
            // DALI reports two pairs and LAN reports none, so only DALI is listed among the
            // connected interfaces.
            Manager.InitProtocol(CommType.CommTypeDali, Device("DALI USB", "COM3", "DALI USB 2", "COM4"));
            Manager.InitProtocol(CommType.CommTypeLan, Device());

            var settings = Manager.GetConnectionSettings(Tuple.Create(CommType.CommTypeDali, "DALI USB 2", "COM4"));

            Assert.Equal(new[] { CommType.CommTypeDali }, Manager.GetConnectedInterfaces());
            Assert.Equal(Tuple.Create(CommType.CommTypeDali, "DALI USB 2", "COM4"), settings);
        }

        [Fact]
        public void OtherwiseTheOnlyPortOrInterfaceOrNothingIsTaken()
        {
            Manager.InitProtocol(CommType.CommTypeDali, Device("DALI USB", "COM3"));
            Manager.InitProtocol(CommType.CommTypeLan, Device());

            // COM9 is not offered, so the single DALI port COM3 is taken. LAN has no pairs, so the
            // one interface present, DALI, is returned. Once DMX also reports a pair, no single
            // choice remains, and the requested type comes back with empty strings.
            var onlyPort = Manager.GetConnectionSettings(Tuple.Create(CommType.CommTypeDali, "DALI USB", "COM9"));
            var onlyInterface = Manager.GetConnectionSettings(Tuple.Create(CommType.CommTypeLan, "LAN", "10001"));
            Manager.InitProtocol(CommType.CommTypeDmx, Device("DMX USB", "COM5"));
            var nothing = Manager.GetConnectionSettings(Tuple.Create(CommType.CommTypeLan, "LAN", "10001"));

            Assert.Equal(Tuple.Create(CommType.CommTypeDali, "DALI USB", "COM3"), onlyPort);
            Assert.Equal(Tuple.Create(CommType.CommTypeDali, "DALI USB", "COM3"), onlyInterface);
            Assert.Equal(Tuple.Create(CommType.CommTypeLan, string.Empty, string.Empty), nothing);
        }
    }
}
