// Stand-in for an interface device with a DALI bus behind it, which are not here: its bus is a
// list of simulated devices, and every answer is computed from them, its own state and the call's input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommLayerInterface;
using NetworkLayout;
using Utility.EventArgs;

namespace Stubs
{
    /// <summary>
    /// Stand-in for the driver of an interface device with a DALI bus, with every capability a driver may have
    /// </summary>
    public class DaliInterfaceDeviceStandIn : InterfaceDeviceStandIn, ICommissioning, INetworkBuilder, IFirmwareUpdate, IDiscover, IGrouping,
        IDaliSettings, IDeviceInfo, IDirtyBytes, ICommunicationInterface, IDaliDiscover, ICommInitialization
    {
        private const byte MaxShortAddress = 63;
        private const byte MaxGroup = 15;
        private const byte BroadcastAddress = 255;

        private readonly List<SimulatedDaliDevice> _bus;
        private readonly HashSet<string> _fallbacks = new HashSet<string>();
        private volatile bool _abort;
        private int? _openedNetwork;
        private bool _communicationInitialized;

        /// <summary>
        /// Creates the stand-in with the given devices on its bus
        /// </summary>
        public DaliInterfaceDeviceStandIn(IEnumerable<SimulatedDaliDevice> bus)
        {
            _bus = bus.ToList();
        }

        public event EventHandler<DiscoverStatusEventArgs> CommissioningStatusEvent;
        public event EventHandler<CommissioningResultEventArgs> CommissioningDone;
        public event EventHandler DeviceInitDone;
        public event EventHandler<ResultEventArgs> AreaScanned;
        public event EventHandler<ResultEventArgs> DeviceJoined;
        public event EventHandler<ResultEventArgs> NetworkClosed;
        public event EventHandler<ResultEventArgs> DeviceAdded;
        public event EventHandler<ResultEventArgs> DeviceRemoved;
        public event EventHandler<AddedToNetworkEventArgs> AddedToOpenNetwork;
        public event EventHandler<FirmwareUpdateProgressEventArgs> FirmwareUpdateProgress;
        public event EventHandler<ResultEventArgs> FirmwareUpdated;
        public event EventHandler<DiscoverStatusEventArgs> DiscoverStatusEvent;
        public event EventHandler<DiscoverResultEventArgs> DiscoveryDone;
        public event EventHandler<IdentifyStatusEventArgs> IdentifyStatusEvent;
        public event EventHandler<IdentifyResultEventArgs> IdentifyDone;
        public event EventHandler<ResultEventArgs> GroupsQueried;
        public event EventHandler<ResultEventArgs> DeviceAddedToGroup;
        public event EventHandler<ResultEventArgs> DeviceRemovedFromGroup;
        public event EventHandler<ResultEventArgs> GroupRemoved;
        public event EventHandler<NetworkStatusEventArgs> NetworkStatusCheckDone;
        public event EventHandler<StringEventArgs> SwVersionReturned;
        public event EventHandler<DeviceInfoEventArgs> DeviceInfoReturned;
        public event EventHandler<ScanByRandomAddressAndCommissionEventArgs> ScanByRandomAddressAndCommissionDone;
        public event EventHandler<ScanByShortAddressEventArgs> ScanByShortAddressDone;
        public event EventHandler<ScanSingleDeviceAndCommissionEventArgs> ScanSingleDeviceAndCommissionDone;
        public event EventHandler<StatusEventArgs> CommInitializationDone;
        public event EventHandler<StatusEventArgs> CommFinalizationDone;

        /// <summary>
        /// The simulated bus has no complete reset, so this event is never raised
        /// </summary>
        public event EventHandler<BooleanResultEventArgs> CompleteResetDone
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Gets or sets whether running operations can be aborted
        /// </summary>
        public bool CanAbort { get; set; } = true;

        /// <summary>
        /// Gets or sets whether the power supply of the bus is switched on
        /// </summary>
        public bool PowerSupplyOn { get; set; }

        /// <summary>
        /// Gets or sets whether the device needs a firmware update
        /// </summary>
        public bool UpdateRequired { get; set; }

        /// <summary>
        /// Gets or sets the firmware image installed last
        /// </summary>
        public byte[] Firmware { get; set; }

        public bool AbortInitializationSupported => CanAbort;

        public void CommissionSingleDevice()
        {
            RaiseCommissioningDone(Commission(Unaddressed().Take(1), CommissioningStatusEvent));
        }

        public void CommissionAllDevices()
        {
            _bus.ForEach(d => d.ShortAddress = null);
            RaiseCommissioningDone(Commission(Unaddressed(), CommissioningStatusEvent));
        }

        public void CommissionUncommissionedDevices()
        {
            RaiseCommissioningDone(Commission(Unaddressed(), CommissioningStatusEvent));
        }

        public void CommissionUncommissionedDevicesAndDevicesOnShortAddress(List<byte> shortAddresses)
        {
            _bus.Where(d => d.ShortAddress != null && shortAddresses.Contains(d.ShortAddress.Value)).ToList().ForEach(d => d.ShortAddress = null);
            RaiseCommissioningDone(Commission(Unaddressed(), CommissioningStatusEvent));
        }

        /// <summary>
        /// Initialises the devices named and sets whether each identifies itself
        /// </summary>
        public void InitAndIdentifyDevices(Dictionary<byte, bool> devices, NetworkNode node)
        {
            foreach (var device in devices)
            {
                _bus.Where(d => d.ShortAddress == device.Key).ToList().ForEach(d => d.Identified = device.Value);
            }

            DeviceInitDone?.Invoke(this, EventArgs.Empty);
        }

        public void AbortCommissioning()
        {
            _abort = CanAbort;
        }

        public bool AbortCommissioningSupported()
        {
            return CanAbort;
        }

        /// <summary>
        /// Reports how many devices are in no network
        /// </summary>
        public void ScanArea(NetworkNode node)
        {
            var outside = _bus.Count(d => d.Network == null);
            AreaScanned?.Invoke(this, new ResultEventArgs(outside > 0, $"{outside} devices in no network", outside));
        }

        public bool AbortScanAreaSupported()
        {
            return CanAbort;
        }

        /// <summary>
        /// Opens the network of the node: every device in no network joins it, then the network closes
        /// </summary>
        public void OpenNetwork(NetworkNode node)
        {
            _openedNetwork = node.Address?.Value ?? 0;
            var joined = 0;
            foreach (var device in _bus.Where(d => d.Network == null).ToList())
            {
                device.Network = _openedNetwork;
                joined++;
                DeviceJoined?.Invoke(this, new ResultEventArgs(true, $"Device {device.RandomAddress:X6} joined", device.RandomAddress));
            }

            NetworkClosed?.Invoke(this, new ResultEventArgs(joined > 0, $"{joined} devices joined", joined));
        }

        public void AddToNewNetwork(NetworkNode node)
        {
            var network = (_bus.Max(d => d.Network) ?? 0) + 1;
            AddTo(node, network);
        }

        /// <summary>
        /// Adds the device of the node to the network opened last
        /// </summary>
        public void AddToOpenNetwork(NetworkNode node)
        {
            var device = At(node);
            if (device == null || _openedNetwork == null)
            {
                AddedToOpenNetwork?.Invoke(this, new AddedToNetworkEventArgs(false, AddedToNetworkStep.Failure));
                return;
            }

            ReportProgress($"Device {device.ShortAddress} joins network {_openedNetwork}", true);
            device.Network = _openedNetwork;
            AddedToOpenNetwork?.Invoke(this, new AddedToNetworkEventArgs(true, AddedToNetworkStep.Joined));
        }

        public void AddToNetwork(NetworkNode node, NetworkNode destinationNetwork)
        {
            AddTo(node, destinationNetwork.Address.Value);
        }

        public void RemoveFromNetwork(NetworkNode device, NetworkNode networkToRemoveFrom)
        {
            var found = At(device);
            var removed = found != null && found.Network == networkToRemoveFrom.Address?.Value;
            if (removed)
            {
                found.Network = null;
            }

            DeviceRemoved?.Invoke(this, new ResultEventArgs(removed));
        }

        /// <summary>
        /// Reads the firmware image from the file, reporting the share read, and installs it
        /// </summary>
        public void UpdateFirmware(string updateFile)
        {
            if (!File.Exists(updateFile))
            {
                FirmwareUpdated?.Invoke(this, new ResultEventArgs(false, $"{updateFile} not found", null));
                return;
            }

            var image = new List<byte>();
            using (var stream = File.OpenRead(updateFile))
            {
                var block = new byte[64];
                int read;
                while ((read = stream.Read(block, 0, block.Length)) > 0)
                {
                    image.AddRange(block.Take(read));
                    FirmwareUpdateProgress?.Invoke(this, new FirmwareUpdateProgressEventArgs((int)(100 * stream.Position / stream.Length)));
                }
            }

            var installed = image.Count > 0;
            if (installed)
            {
                Firmware = image.ToArray();
                UpdateRequired = false;
            }

            FirmwareUpdated?.Invoke(this, new ResultEventArgs(installed));
        }

        public bool FirmwareUpdateRequired()
        {
            return UpdateRequired;
        }

        public bool FallbackInstalled(string fallbackDirectory)
        {
            return _fallbacks.Contains(fallbackDirectory);
        }

        public bool InstallFallbackFlag(string fallbackFlagDirectory)
        {
            if (string.IsNullOrEmpty(fallbackFlagDirectory))
            {
                return false;
            }

            _fallbacks.Add(fallbackFlagDirectory);
            return FallbackInstalled(fallbackFlagDirectory);
        }

        /// <summary>
        /// Reports every device with a short address; fails where none has one
        /// </summary>
        public void Discover(NetworkNode node)
        {
            _abort = false;
            var found = 0;
            foreach (var device in _bus.Where(d => d.ShortAddress != null).OrderBy(d => d.ShortAddress))
            {
                if (_abort)
                {
                    break;
                }

                found++;
                DiscoverStatusEvent?.Invoke(this, new DiscoverStatusEventArgs($"Device {device.ShortAddress} found"));
            }

            DiscoveryDone?.Invoke(this, new DiscoverResultEventArgs(found > 0 && !_abort ? Status.Success : Status.Error));
        }

        public void Identify(NetworkNode node)
        {
            var device = At(node);
            if (device != null)
            {
                IdentifyStatusEvent?.Invoke(this, new IdentifyStatusEventArgs($"Device {device.ShortAddress} identifies itself"));
                device.Identified = true;
            }

            IdentifyDone?.Invoke(this, new IdentifyResultEventArgs(device != null ? Status.Success : Status.Error));
        }

        public bool AbortDiscover()
        {
            _abort = CanAbort;
            return CanAbort;
        }

        public bool AbortIdentify()
        {
            return AbortDiscover();
        }

        public bool AbortSupported()
        {
            return CanAbort;
        }

        public bool QueryGroupsAllowed(NetworkNode node)
        {
            return At(node) != null;
        }

        /// <summary>
        /// Reports the groups of the device of the node
        /// </summary>
        public bool QueryGroups(NetworkNode node)
        {
            var device = At(node);
            return Raise(GroupsQueried, device != null, device?.Groups.ToList());
        }

        /// <summary>
        /// Adds the device to the lowest group that no device is in
        /// </summary>
        public bool AddToNewGroup(NetworkNode network, NetworkNode device, GroupType type)
        {
            var found = At(device);
            var group = Enumerable.Range(0, MaxGroup + 1).Select(g => (byte?)g).FirstOrDefault(g => !GroupExists(g));
            var added = found != null && group != null;
            if (added)
            {
                found.Groups.Add(group.Value);
            }

            return Raise(DeviceAddedToGroup, added, group);
        }

        public bool AddToGroup(NetworkNode device, NetworkNode group)
        {
            var found = At(device);
            var number = GroupOf(group);
            var added = found != null && GroupExists(number) && !found.Groups.Contains(number.Value);
            if (added)
            {
                found.Groups.Add(number.Value);
            }

            return Raise(DeviceAddedToGroup, added, number);
        }

        public bool RemoveFromGroup(NetworkNode node, NetworkNode group)
        {
            var found = At(node);
            var number = GroupOf(group);
            return Raise(DeviceRemovedFromGroup, found != null && number != null && found.Groups.Remove(number.Value), number);
        }

        public bool MoveToGroup(NetworkNode node, NetworkNode originGroup, NetworkNode destinationGroup)
        {
            var found = At(node);
            var origin = GroupOf(originGroup);
            var destination = GroupOf(destinationGroup);
            var moved = found != null && origin != null && GroupExists(destination) && found.Groups.Remove(origin.Value);
            if (moved && !found.Groups.Contains(destination.Value))
            {
                found.Groups.Add(destination.Value);
            }

            return Raise(DeviceAddedToGroup, moved, destination);
        }

        public bool RemoveGroup(NetworkNode network, NetworkNode group)
        {
            var number = GroupOf(group);
            var removed = number != null && _bus.Count(d => d.Groups.Remove(number.Value)) > 0;
            return Raise(GroupRemoved, removed, number);
        }

        public void ClearGroups(NetworkNode network)
        {
            _bus.ForEach(d => d.Groups.Clear());
        }

        /// <summary>
        /// Reports the network not connected, with no device, or ok
        /// </summary>
        public void CheckNetworkStatus(NetworkNode node)
        {
            var result = !Connected ? Result.NotConnectedError : _bus.Any(d => d.ShortAddress != null) ? Result.Ok : Result.InvalidState;
            NetworkStatusCheckDone?.Invoke(this, new NetworkStatusEventArgs(result));
        }

        public void GetSoftwareVersion(NetworkNode node)
        {
            var device = At(node);
            SwVersionReturned?.Invoke(this, new StringEventArgs(device?.SoftwareVersion ?? string.Empty, device != null));
        }

        public void GetDeviceInfo(NetworkNode node)
        {
            var device = At(node);
            DeviceInfoReturned?.Invoke(this, new DeviceInfoEventArgs(device?.DeviceType ?? DeviceInfo.Null, device != null, device?.Model ?? string.Empty));
        }

        public bool DirtyBytesSupported()
        {
            return Connected;
        }

        /// <summary>
        /// Answers whether the device of the node is on the bus and every memory bank to write is writable
        /// </summary>
        public Result SetMemorybanksToWrite(NetworkNode node, List<ushort> memorybankIds, List<ushort> writableMemoryBanks)
        {
            var device = At(node);
            if (device == null)
            {
                return Result.NotConnectedError;
            }

            if (memorybankIds.Except(writableMemoryBanks).Any())
            {
                return Result.InvalidState;
            }

            return Result.Ok;
        }

        public void SwitchPowerSupply(bool on)
        {
            PowerSupplyOn = on;
        }

        /// <summary>
        /// Gives short addresses to devices without one: all of them for the broadcast address, else the first the custom address
        /// </summary>
        public void ScanByRandomAddressAndCommission(byte customAddress)
        {
            var given = customAddress == BroadcastAddress
                ? Commission(Unaddressed(), DiscoverStatusEvent)
                : Commission(Unaddressed().Take(1), DiscoverStatusEvent, customAddress);
            var addresses = new Dictionary<byte, bool>();
            foreach (var device in _bus.Where(d => d.ShortAddress != null))
            {
                addresses[device.ShortAddress.Value] = given.Contains(device.ShortAddress.Value);
            }

            ScanByRandomAddressAndCommissionDone?.Invoke(this, new ScanByRandomAddressAndCommissionEventArgs(addresses, given.Count > 0));
        }

        /// <summary>
        /// Reports how many devices answer on each short address, and how many have none
        /// </summary>
        public void ScanByShortAddress()
        {
            var devices = new Dictionary<byte, NumberOfDevices>();
            foreach (var onAddress in _bus.Where(d => d.ShortAddress != null).GroupBy(d => d.ShortAddress.Value).OrderBy(g => g.Key))
            {
                devices[onAddress.Key] = Count(onAddress.Count());
                DiscoverStatusEvent?.Invoke(this, new DiscoverStatusEventArgs($"Short address {onAddress.Key}: {devices[onAddress.Key]}"));
            }

            var discovered = new DiscoveredDevices(devices, Count(Unaddressed().Count()));
            ScanByShortAddressDone?.Invoke(this, new ScanByShortAddressEventArgs(discovered, Connected));
        }

        /// <summary>
        /// Gives the lowest free short address to the only device without one
        /// </summary>
        public void ScanSingleDeviceAndCommission()
        {
            var unaddressed = Unaddressed().ToList();
            var given = unaddressed.Count == 1 ? Commission(unaddressed, DiscoverStatusEvent) : new List<byte>();
            var single = given.Count == 1;
            ScanSingleDeviceAndCommissionDone?.Invoke(this, new ScanSingleDeviceAndCommissionEventArgs(single ? given[0] : (byte?)null, single));
        }

        public void AbortScan()
        {
            _abort = CanAbort;
        }

        public bool AbortScanSupported()
        {
            return CanAbort;
        }

        /// <summary>
        /// Asks the user to switch on the power supply of the bus while it is off
        /// </summary>
        public bool InitializationRequiresUserAction(NetworkNode node, out string header, out string text)
        {
            header = PowerSupplyOn ? string.Empty : "Power supply";
            text = PowerSupplyOn ? string.Empty : "Switch on the power supply of the DALI bus.";
            return !PowerSupplyOn;
        }

        public bool InitializationRequired(NetworkNode node)
        {
            return !_communicationInitialized;
        }

        public void InitializeCommunication(NetworkNode node, ReadWriteStatus status, bool setFactoryMode)
        {
            _communicationInitialized = Connected;
            CommInitializationDone?.Invoke(this, new StatusEventArgs(_communicationInitialized));
        }

        public void AbortInitialization()
        {
            _communicationInitialized = false;
        }

        public void FinalizeCommunication(NetworkNode node)
        {
            var finalized = _communicationInitialized;
            _communicationInitialized = false;
            CommFinalizationDone?.Invoke(this, new StatusEventArgs(finalized));
        }

        private static NumberOfDevices Count(int devices)
        {
            return devices == 0 ? NumberOfDevices.None : devices == 1 ? NumberOfDevices.One : NumberOfDevices.Multiple;
        }

        private static byte? GroupOf(NetworkNode group)
        {
            var number = group?.Address?.Value;
            return number <= MaxGroup ? (byte?)number : null;
        }

        private SimulatedDaliDevice At(NetworkNode node)
        {
            var address = node?.Address?.Value;
            return _bus.FirstOrDefault(d => d.ShortAddress != null && d.ShortAddress == address);
        }

        private IEnumerable<SimulatedDaliDevice> Unaddressed()
        {
            return _bus.Where(d => d.ShortAddress == null).OrderBy(d => d.RandomAddress);
        }

        private bool GroupExists(byte? group)
        {
            return group != null && _bus.Any(d => d.Groups.Contains(group.Value));
        }

        private bool IsFree(byte? address)
        {
            return address <= MaxShortAddress && _bus.All(d => d.ShortAddress != address);
        }

        /// <summary>
        /// Gives each device the given address or else the lowest free one
        /// </summary>
        private List<byte> Commission(IEnumerable<SimulatedDaliDevice> devices, EventHandler<DiscoverStatusEventArgs> status, byte? address = null)
        {
            _abort = false;
            var given = new List<byte>();
            foreach (var device in devices.ToList())
            {
                var next = address ?? Enumerable.Range(0, MaxShortAddress + 1).Select(a => (byte?)a).FirstOrDefault(IsFree);
                if (_abort || !IsFree(next))
                {
                    break;
                }

                device.ShortAddress = next;
                given.Add(next.Value);
                status?.Invoke(this, new DiscoverStatusEventArgs($"Device {device.RandomAddress:X6} got short address {next}"));
            }

            return given;
        }

        private void AddTo(NetworkNode node, int network)
        {
            var device = At(node);
            if (device != null)
            {
                device.Network = network;
            }

            DeviceAdded?.Invoke(this, new ResultEventArgs(device != null, null, network));
        }

        private void RaiseCommissioningDone(List<byte> given)
        {
            CommissioningDone?.Invoke(this, new CommissioningResultEventArgs(given.Count > 0, given));
        }

        private bool Raise(EventHandler<ResultEventArgs> handler, bool result, object data)
        {
            handler?.Invoke(this, new ResultEventArgs(result, null, data));
            return result;
        }
    }
}
