// Stand-in for the Windows Bluetooth LE API (Windows Runtime) and for the Bluetooth peripheral it
// talks to. Neither is on these machines. Only the types and members that BLE_NUS.cs,
// NUSEventArgs.cs and Form1.cs call are here.
//
// The peripherals come from the text file named by the environment variable ELRIVEL_BLE_DEVICES,
// one device a line: address,name,rssi,data
//   address  64-bit Bluetooth address in decimal
//   name     the local name it advertises (empty: it advertises no name)
//   rssi     signal strength in dBm
//   data     a file or FIFO whose bytes the device sends on the NUS TX characteristic
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
    public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);
}

namespace Windows.Storage.Streams
{
    public interface IBuffer { }

    class ByteBuffer : IBuffer
    {
        internal byte[] bytes;
    }

    public class DataReader
    {
        byte[] bytes;
        int position;

        public static DataReader FromBuffer(IBuffer buffer)
        {
            return new DataReader { bytes = ((ByteBuffer)buffer).bytes };
        }

        public uint UnconsumedBufferLength
        {
            get { return (uint)(bytes.Length - position); }
        }

        public void ReadBytes(byte[] value)
        {
            Array.Copy(bytes, position, value, 0, value.Length);
            position += value.Length;
        }
    }
}

namespace Windows.Devices.Bluetooth
{
    public enum BluetoothConnectionStatus { Disconnected, Connected }

    //ファイルに書かれたデバイス 1 行分
    class FakePeripheral
    {
        internal ulong address;
        internal string name;
        internal short rssi;
        internal string data;

        internal static List<FakePeripheral> load()
        {
            List<FakePeripheral> list = new List<FakePeripheral>();
            string path = Environment.GetEnvironmentVariable("ELRIVEL_BLE_DEVICES");
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) { return list; }
            foreach (string line in File.ReadAllLines(path))
            {
                string[] f = line.Split(new[] { ',' }, 4);
                if (f.Length == 4)
                {
                    list.Add(new FakePeripheral { address = ulong.Parse(f[0]), name = f[1], rssi = short.Parse(f[2]), data = f[3] });
                }
            }
            return list;
        }

        internal static FakePeripheral find(ulong address)
        {
            return load().Find(p => p.address == address);
        }
    }

    public class BluetoothLEDevice : IDisposable
    {
        internal FakePeripheral peripheral;

        public event TypedEventHandler<BluetoothLEDevice, object> ConnectionStatusChanged;

        public BluetoothConnectionStatus ConnectionStatus { get; private set; }

        public DeviceInformation DeviceInformation { get; private set; }

        public static Task<BluetoothLEDevice> FromBluetoothAddressAsync(ulong bluetoothAddress)
        {
            FakePeripheral p = FakePeripheral.find(bluetoothAddress);
            BluetoothLEDevice device = null;
            if (p != null)
            {
                device = new BluetoothLEDevice { peripheral = p, DeviceInformation = new DeviceInformation(p.address) };
            }
            return Task.FromResult(device);
        }

        public static Task<BluetoothLEDevice> FromIdAsync(string deviceId)
        {
            return FromBluetoothAddressAsync(ulong.Parse(deviceId));
        }

        public Task<GattDeviceServicesResult> GetGattServicesForUuidAsync(Guid serviceUuid)
        {
            List<GattDeviceService> services = new List<GattDeviceService>();
            if (serviceUuid == GattDeviceService.NUS)
            {
                services.Add(new GattDeviceService(this));
            }
            setConnectionStatus(BluetoothConnectionStatus.Connected);
            return Task.FromResult(new GattDeviceServicesResult { Status = GattCommunicationStatus.Success, Services = services });
        }

        internal void setConnectionStatus(BluetoothConnectionStatus status)
        {
            ConnectionStatus = status;
            ConnectionStatusChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Does nothing here, while the Windows class releases the device object when disposed.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Windows.Devices.Bluetooth.Advertisement
{
    public enum BluetoothLEScanningMode { Passive, Active }

    public class BluetoothLEAdvertisement
    {
        public string LocalName { get; internal set; }
    }

    public class BluetoothLEAdvertisementReceivedEventArgs
    {
        public ulong BluetoothAddress { get; internal set; }
        public BluetoothLEAdvertisement Advertisement { get; internal set; }
        public short RawSignalStrengthInDBm { get; internal set; }
    }

    public class BluetoothLEAdvertisementWatcher
    {
        CancellationTokenSource scanning;

        /// <summary>
        /// Stored but never read: Start reports the same advertisements whichever mode is set.
        /// </summary>
        public BluetoothLEScanningMode ScanningMode { get; set; }

        public event TypedEventHandler<BluetoothLEAdvertisementWatcher, BluetoothLEAdvertisementReceivedEventArgs> Received;

        //約 1 秒ごとにファイルの全デバイスをアドバタイズとして通知する
        public void Start()
        {
            Stop();
            CancellationTokenSource cts = new CancellationTokenSource();
            scanning = cts;
            Task.Run(async () =>
            {
                while (!cts.IsCancellationRequested)
                {
                    foreach (FakePeripheral p in FakePeripheral.load())
                    {
                        var args = new BluetoothLEAdvertisementReceivedEventArgs
                        {
                            BluetoothAddress = p.address,
                            Advertisement = new BluetoothLEAdvertisement { LocalName = p.name },
                            RawSignalStrengthInDBm = p.rssi
                        };
                        // A handler's fault (for example a form already closed) does not end the scan.
                        try { if (!cts.IsCancellationRequested) { Received?.Invoke(this, args); } }
                        catch (Exception) { }
                    }
                    await Task.Delay(1000);
                }
            });
        }

        public void Stop()
        {
            scanning?.Cancel();
            scanning = null;
        }
    }
}

namespace Windows.Devices.Bluetooth.GenericAttributeProfile
{
    public enum GattCommunicationStatus { Success, Unreachable, ProtocolError, AccessDenied }

    public enum GattClientCharacteristicConfigurationDescriptorValue { None, Notify, Indicate }

    public class GattDeviceServicesResult
    {
        public GattCommunicationStatus Status { get; internal set; }
        public IReadOnlyList<GattDeviceService> Services { get; internal set; }
    }

    public class GattCharacteristicsResult
    {
        public GattCommunicationStatus Status { get; internal set; }
        public IReadOnlyList<GattCharacteristic> Characteristics { get; internal set; }
    }

    public class GattDeviceService : IDisposable
    {
        internal static readonly Guid NUS = Guid.Parse("6e400001-b5a3-f393-e0a9-e50e24dcca9e");
        static readonly Guid TX = Guid.Parse("6e400003-b5a3-f393-e0a9-e50e24dcca9e");
        Windows.Devices.Bluetooth.BluetoothLEDevice device;

        internal GattDeviceService(Windows.Devices.Bluetooth.BluetoothLEDevice device)
        {
            this.device = device;
        }

        public static string GetDeviceSelectorFromUuid(Guid serviceUuid)
        {
            // Returns only the UUID text, whereas Windows returns an AQS selector string.
            return serviceUuid.ToString();
        }

        public Task<GattCharacteristicsResult> GetCharacteristicsForUuidAsync(Guid characteristicUuid)
        {
            List<GattCharacteristic> characteristics = new List<GattCharacteristic>();
            if (characteristicUuid == TX)
            {
                characteristics.Add(new GattCharacteristic(device));
            }
            return Task.FromResult(new GattCharacteristicsResult { Status = GattCommunicationStatus.Success, Characteristics = characteristics });
        }

        /// <summary>
        /// Does nothing here, unlike Windows, which releases the service.
        /// </summary>
        public void Dispose() { }
    }

    public class GattValueChangedEventArgs
    {
        public IBuffer CharacteristicValue { get; internal set; }
        public DateTimeOffset Timestamp { get; internal set; }
    }

    public class GattCharacteristic
    {
        Windows.Devices.Bluetooth.BluetoothLEDevice device;
        volatile bool notifying;

        internal GattCharacteristic(Windows.Devices.Bluetooth.BluetoothLEDevice device)
        {
            this.device = device;
        }

        public event TypedEventHandler<GattCharacteristic, GattValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// Always reports Success, whereas Windows returns the device's answer. Turning Notify on
        /// starts a thread that plays the peripheral's data file, and any other value stops it
        /// after the current chunk.
        /// </summary>
        public Task<GattCommunicationStatus> WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue clientCharacteristicConfigurationDescriptorValue)
        {
            bool start = !notifying && clientCharacteristicConfigurationDescriptorValue == GattClientCharacteristicConfigurationDescriptorValue.Notify;
            notifying = clientCharacteristicConfigurationDescriptorValue == GattClientCharacteristicConfigurationDescriptorValue.Notify;
            if (start)
            {
                new Thread(send) { IsBackground = true }.Start();
            }
            return Task.FromResult(GattCommunicationStatus.Success);
        }

        //data のバイトを最大 20 バイトずつ通知し、終わったら切断する
        void send()
        {
            try
            {
                using (FileStream stream = new FileStream(device.peripheral.data, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    byte[] chunk = new byte[20];
                    int n;
                    while ((n = stream.Read(chunk, 0, chunk.Length)) > 0 && notifying)
                    {
                        // The caller subscribes right after turning notifications on.
                        while (ValueChanged == null && notifying) { Thread.Sleep(10); }
                        byte[] value = new byte[n];
                        Array.Copy(chunk, value, n);
                        ValueChanged?.Invoke(this, new GattValueChangedEventArgs { CharacteristicValue = new ByteBuffer { bytes = value }, Timestamp = DateTimeOffset.Now });
                    }
                }
            }
            catch (IOException) { }
            // Unlike a real peripheral, the link drops when the data ends or the file cannot be
            // read, raising ConnectionStatusChanged with Disconnected on this thread.
            if (notifying)
            {
                notifying = false;
                device.setConnectionStatus(Windows.Devices.Bluetooth.BluetoothConnectionStatus.Disconnected);
            }
        }
    }
}

namespace Windows.Devices.Enumeration
{
    [Flags]
    public enum DevicePairingKinds { None = 0, ConfirmOnly = 1, DisplayPin = 2, ProvidePin = 4, ConfirmPinMatch = 8 }

    public enum DevicePairingProtectionLevel { Default, None, Encryption, EncryptionAndAuthentication }

    public enum DevicePairingResultStatus { Paired, NotReadyToPair, NotPaired, AlreadyPaired, Failed }

    public class DevicePairingResult
    {
        public DevicePairingResultStatus Status { get; internal set; }
    }

    public class DevicePairingRequestedEventArgs
    {
        internal bool accepted;

        public DevicePairingKinds PairingKind { get; internal set; }

        public void Accept()
        {
            accepted = true;
        }
    }

    public class DeviceInformation
    {
        internal DeviceInformation(ulong address)
        {
            // Id is the address in decimal, which FromIdAsync parses back; Windows uses a device
            // interface id string instead.
            Id = address.ToString();
            Pairing = new DeviceInformationPairing(address);
        }

        public string Id { get; private set; }

        public DeviceInformationPairing Pairing { get; private set; }

        /// <summary>
        /// The AQS filter is ignored, so every device in the file is reported.
        /// </summary>
        public static DeviceWatcher CreateWatcher(string aqsFilter)
        {
            return new DeviceWatcher();
        }
    }

    public class DeviceInformationPairing
    {
        //このプロセスでペアリングに成功したアドレス
        static readonly HashSet<ulong> paired = new HashSet<ulong>();
        ulong address;

        internal DeviceInformationPairing(ulong address)
        {
            this.address = address;
            Custom = new DeviceInformationCustomPairing(this);
        }

        public bool IsPaired
        {
            get { lock (paired) { return paired.Contains(address); } }
        }

        /// <summary>
        /// Always true here, whereas Windows answers per device.
        /// </summary>
        public bool CanPair
        {
            get { return true; }
        }

        public DeviceInformationCustomPairing Custom { get; private set; }

        internal void setPaired()
        {
            lock (paired) { paired.Add(address); }
        }
    }

    public class DeviceInformationCustomPairing
    {
        DeviceInformationPairing pairing;

        internal DeviceInformationCustomPairing(DeviceInformationPairing pairing)
        {
            this.pairing = pairing;
        }

        public event TypedEventHandler<DeviceInformationCustomPairing, DevicePairingRequestedEventArgs> PairingRequested;

        /// <summary>
        /// minProtectionLevel is ignored; pairing succeeds only when a PairingRequested handler
        /// calls Accept, and is remembered only for this process.
        /// </summary>
        public Task<DevicePairingResult> PairAsync(DevicePairingKinds pairingKindsSupported, DevicePairingProtectionLevel minProtectionLevel)
        {
            DevicePairingRequestedEventArgs args = new DevicePairingRequestedEventArgs { PairingKind = pairingKindsSupported };
            PairingRequested?.Invoke(this, args);
            if (args.accepted)
            {
                pairing.setPaired();
            }
            return Task.FromResult(new DevicePairingResult { Status = args.accepted ? DevicePairingResultStatus.Paired : DevicePairingResultStatus.Failed });
        }
    }

    public class DeviceWatcher
    {
        public event TypedEventHandler<DeviceWatcher, DeviceInformation> Added;

        //ファイルの各デバイスを別スレッドで Added として通知する
        public void Start()
        {
            // Raises only Added, once per device in the file, and never EnumerationCompleted as
            // the Windows watcher does.
            Task.Run(() =>
            {
                foreach (Windows.Devices.Bluetooth.FakePeripheral p in Windows.Devices.Bluetooth.FakePeripheral.load())
                {
                    Added?.Invoke(this, new DeviceInformation(p.address));
                }
            });
        }

        /// <summary>
        /// Does nothing here, while Windows stops the enumeration; Start's thread still reports
        /// every device.
        /// </summary>
        public void Stop() { }
    }
}
