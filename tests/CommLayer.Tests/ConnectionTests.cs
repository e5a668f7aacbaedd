/*
 * Verifies that a layer taken from the manager mirrors its handler's state, logs settings changes,
 * forwards control commands and raises status events. It also checks that a layer built without a
 * handler answers with an error instead of failing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CommLayerInterface;
using Xunit;

namespace CommLayer.Tests
{
    public class ConnectionTests : ManagerTestBase
    {
        [Fact]
        public void LayerAnswersWithTheHandlersStateAndForwardsItsEvents()
        {
            var device = Device("DALI USB", "COM3");
            // These handler values are what the layer's getters must return unchanged.
            device.DeviceAddresses.Add("17");
            device.Application = "Configurator";
            device.ApplicationUniqueId = "id-5";
            device.Version = "2.1";
            device.HardwareVersion = 4;
            Manager.InitProtocol(CommType.CommTypeDali, device);
            var layer = Manager.SwitchToProtocol(CommType.CommTypeDali);
            var statuses = new List<InterfaceConnectionStatus>();
            var logs = new List<string>();
            layer.ConnectionStatusChanged += (s, e) => statuses.Add(e.Status);
            layer.LogMessageEvent += (s, e) => logs.Add(e.Message);
            var control = new TaskCompletionSource<CommunicationMessage>();
            // Control commands reach the manager's collector, possibly off the test thread. The
            // TaskCompletionSource keeps the first one so it can be awaited.
            Manager.Collector.Logging += m => { if (m.Type == MessageType.Control) control.TrySetResult(m); };
            var logged = new CommunicationMessage();
            CommunicationMessage layerLogged = null;
            // The layer has its own collector, and LoggingMessage below must hand it the very same
            // instance.
            layer.Collector.Logging += m => layerLogged = m;

            Assert.Equal(InterfaceConnectionStatus.Connected, layer.Connect());
            var status = layer.GetConnectionStatus();
            // Changing the port and baud rate is expected to produce a log line that names both
            // values.
            layer.SetCommunicationSettings(new CommunicationSetting { Port = "COM7", BaudRate = 19200 });
            layer.ShowSettingsWindow();
            layer.SendControlCommand(3, new byte[] { 1 });

            Assert.Equal(InterfaceConnectionStatus.Connected, status.Status);
            Assert.Equal("COM3", status.Port);
            Assert.Equal("17", status.DeviceAddress);
            Assert.Equal("COM7", layer.GetCommunicationSettings().Port);
            Assert.Contains(logs, l => l.Contains("COM7") && l.Contains("19200"));
            Assert.Equal(new List<string> { "17" }, layer.DeviceAddresses());
            Assert.Equal("Configurator", layer.GetApplication());
            Assert.Equal("id-5", layer.GetApplicationUniqueId());
            Assert.Equal("2.1", layer.GetVersion());
            Assert.Equal((byte)4, layer.GetHardwareVersion());
            // Cmd[0] carries the command number 3 that was passed to SendControlCommand.
            Assert.Equal(3, Await(control).Cmd[0]);
            layer.LoggingMessage(logged);
            Assert.Same(logged, layerLogged);
            Assert.True(layer.Disconnect());
            Assert.Equal(InterfaceConnectionStatus.Disconnected, layer.GetConnectionStatus().Status);
            // Connect and Disconnect each raise exactly one status event, in that order.
            Assert.Equal(new[] { InterfaceConnectionStatus.Connected, InterfaceConnectionStatus.Disconnected }, statuses);
        }

        [Fact]
        public void LayerWithoutHandlerAnswersNotConnected()
        {
            // Built directly, so no handler is attached. SendMessage still answers through
            // MessageReceived before returning, with NotConnectedError.
            var layer = new CommunicationLayer();
            CommunicationMessage answer = null;
            layer.MessageReceived += (s, e) => answer = e.Message;

            layer.SendMessage(new CommunicationMessage { Type = MessageType.Read });

            Assert.Equal(Result.NotConnectedError, answer.Result);
        }
    }
}
