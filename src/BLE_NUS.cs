/*
 * Wraps a Windows Bluetooth LE link to a device that offers the service named by guidNUS. It
 * collects advertisements into a dictionary, connects to an address with optional pairing, and
 * finds the service and its Tx characteristic. It then turns on notifications and splits the
 * incoming bytes into newline-terminated messages. The usual order is startAdvWatcher,
 * setBLEAdress, connectBluetoothLEDevice, getService and setCharTx, with
 * disconnectBluetoothLEDevice to tear down. startDeviceWatcher is a second path that finds a
 * device by service and runs getService and setCharTx itself. connectedFlag and the shared byte
 * buffer link these steps, and results are reported through four events.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Devices.Enumeration;



namespace ElriVel
{
    class BLE_NUS
    {
        /// <summary>
        /// Latest advertisement per device, keyed by the decimal string of its 64-bit
        /// BluetoothAddress; a newer advertisement from the same address replaces the older one.
        /// </summary>
        Dictionary<string, BluetoothLEAdvertisementReceivedEventArgs> AdvDict;
        BluetoothLEAdvertisementWatcher AdvWatcher;

        string BLEAdress;
        BluetoothLEDevice BLEDevice;
        readonly Guid guidNUS = Guid.Parse("6e400001-b5a3-f393-e0a9-e50e24dcca9e");
        readonly Guid guidRx = Guid.Parse("6e400002-b5a3-f393-e0a9-e50e24dcca9e");
        readonly Guid guidTx = Guid.Parse("6e400003-b5a3-f393-e0a9-e50e24dcca9e");
        GattDeviceService serviceNUS;
        GattCharacteristic charRx;
        GattCharacteristic charTx;
        DeviceWatcher DeviceWatcher;
        /// <summary>
        /// Set only when setCharTx subscribes successfully and cleared only by
        /// disconnectBluetoothLEDevice; while it is true, connectBluetoothLEDevice, getService and
        /// setCharTx return false at once.
        /// </summary>
        bool connectedFlag;
        /// <summary>
        /// Holds received bytes that do not yet end in a newline, so a message split over several
        /// notifications is joined before it is reported.
        /// </summary>
        public CircularBuffer<byte> buffer = new CircularBuffer<byte>(512);

        public event EventHandler<NUSEventArgs> AdvReceived;
        public event EventHandler<NUSEventArgs> charTxReceived;
        public event EventHandler<NUSEventArgs> connectionStatusChanged;
        public event EventHandler<NUSEventArgs> overFlow;

        public BLE_NUS()
        {
            AdvDict = new Dictionary<string, BluetoothLEAdvertisementReceivedEventArgs>();
            AdvWatcher = null;
            BLEAdress = null;
            BLEDevice = null;
            serviceNUS = null;
            charRx = null;
            charTx = null;
            DeviceWatcher = null;
            connectedFlag = false;
        }

        /// <summary>
        /// Despite its name this is a read/write property; the value must be a decimal address
        /// string, as used by connectBluetoothLEDevice.
        /// </summary>
        public string setBLEAdress
        {
            get { return (BLEAdress); }
            set { BLEAdress = value; }
        }

        public void startAdvWatcher()
        {
            if (AdvWatcher == null)
            {
                AdvWatcher = new BluetoothLEAdvertisementWatcher();
            }
            // Active scanning also requests scan responses, so advertisements can carry more data
            // than passive scanning gives.
            AdvWatcher.ScanningMode = BluetoothLEScanningMode.Active;
            AdvWatcher.Received += AdvWatcherReceived;
            AdvWatcher.Start();
        }

        public void stopAdvWatcher()
        {
            if (AdvWatcher != null)
            {
                AdvWatcher.Stop();
                AdvWatcher.Received -= AdvWatcherReceived;
            }
        }

        /// <summary>
        /// Runs on the watcher's callback thread. Subscribers get the live dictionary itself, so
        /// its contents change as later advertisements arrive.
        /// </summary>
        private void AdvWatcherReceived(BluetoothLEAdvertisementWatcher sender, BluetoothLEAdvertisementReceivedEventArgs args)
        {
            String key = args.BluetoothAddress.ToString();
            if (AdvDict != null)
            {
                if (!AdvDict.ContainsKey(key))
                {
                    AdvDict.Add(key, args);
                }
                else
                {
                    AdvDict[key] = args;
                }
            }
            NUSEventArgs nus = new NUSEventArgs();
            nus.AdvDict = AdvDict;
            AdvReceived(this, nus);
        }

        /// <summary>
        /// Gets a device object for BLEAdress and makes sure it is paired, pairing now with
        /// confirm-only if needed. It returns true only when the device is paired. It opens no GATT
        /// service, so getService must follow.
        /// </summary>
        public async Task<bool> connectBluetoothLEDevice()
        {
            bool status;
            if (connectedFlag == true) { return (false); }
            if (BLEAdress != null)
            {
                // BLEAdress must be the decimal form of the 64-bit address, the same form as the
                // AdvDict keys. A string that is not a number makes Convert.ToUInt64 throw.
                // A device still held from an earlier attempt that did not connect is released
                // first, with its subscription.
                if (BLEDevice != null)
                {
                    BLEDevice.ConnectionStatusChanged -= ConnectionStatusChanged;
                    BLEDevice.Dispose();
                }
                // FromBluetoothAddressAsync gives null when no device object can be made for the
                // address, which leads to a false result.
                BLEDevice = await BluetoothLEDevice.FromBluetoothAddressAsync(Convert.ToUInt64(BLEAdress));
                if (BLEDevice != null)
                {
                    // Subscribing before pairing means status changes during pairing are already
                    // reported.
                    BLEDevice.ConnectionStatusChanged += ConnectionStatusChanged;
                    if (BLEDevice.DeviceInformation.Pairing.IsPaired)
                    {
                        status = true;
                    }
                    else if (BLEDevice.DeviceInformation.Pairing.CanPair)
                    {
                        // PairingRequested accepts the confirm request that PairAsync raises with
                        // the ConfirmOnly kind.
                        BLEDevice.DeviceInformation.Pairing.Custom.PairingRequested += PairingRequested;
                        DevicePairingResult dpr = await BLEDevice.DeviceInformation.Pairing.Custom.PairAsync(DevicePairingKinds.ConfirmOnly, DevicePairingProtectionLevel.None);
                        if ((dpr.Status == DevicePairingResultStatus.Paired) || (dpr.Status == DevicePairingResultStatus.AlreadyPaired))
                        {
                            status = true;
                        }
                        else
                        {
                            // The device stays assigned after a failed pairing; the next call
                            // disposes it before trying again.
                            BLEDevice.ConnectionStatusChanged -= ConnectionStatusChanged;
                            status = false;
                        }
                    }
                    else
                    {
                        status = false;
                    }
                }
                else
                {
                    status = false;
                }
            }
            else
            {
                status = false;
            }
            return (status);
        }

        /// <summary>
        /// Passes the device's new ConnectionStatus on to connectionStatusChanged subscribers.
        /// </summary>
        private void ConnectionStatusChanged(BluetoothLEDevice device, object obj)
        {
            NUSEventArgs nus = new NUSEventArgs();
            nus.ConnectionStatus = device.ConnectionStatus;
            connectionStatusChanged(this, nus);
        }

        private void PairingRequested(DeviceInformationCustomPairing sender, DevicePairingRequestedEventArgs e)
        {
            // Any other pairing kind is left unanswered, so that request is not accepted.
            switch (e.PairingKind)
            {
                case DevicePairingKinds.ConfirmOnly:
                    e.Accept();
                    break;

                case DevicePairingKinds.ConfirmPinMatch:

                    // For a PIN match the user confirms through a Yes/No message box; answering No
                    // leaves the request unaccepted.
                    if (System.Windows.Forms.MessageBox.Show("connect?", "connection", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        e.Accept();
                    }
                    break;
            }
        }

        /// <summary>
        /// Turns off notifications with the device, then unsubscribes and releases the service and
        /// the device in that order. Errors from the device are ignored, and it always returns
        /// true.
        /// </summary>
        public async Task<bool> disconnectBluetoothLEDevice()
        {
            bool status;
            try
            {
                if (BLEDevice != null)
                {
                    if (serviceNUS != null)
                    {
                        if (charTx != null)
                        {
                            try
                            {
                                // A device that is already gone can make this write throw; the
                                // error is ignored so the local cleanup still runs.
                                await charTx.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.None);
                            }
                            catch (Exception) { }
                            charTx.ValueChanged -= charTxValueChanged;
                            charTx = null;
                        }
                        charRx = null;
                        serviceNUS.Dispose();
                        serviceNUS = null;
                    }
                    BLEDevice.ConnectionStatusChanged -= ConnectionStatusChanged;
                    BLEDevice.Dispose();
                    BLEDevice = null;
                    BLEAdress = null;
                }
            }
            catch{}
            // Repeated after the try block so the state is fully reset even when a step above
            // threw partway.
            charTx = null;
            charRx = null;
            serviceNUS = null;
            BLEDevice = null;
            BLEAdress = null;
            connectedFlag = false;
            status = true;
            return (status);
        }

        /// <summary>
        /// Requires exactly one matching service; zero or several give false. Of the Tx
        /// characteristics found, the first is kept.
        /// </summary>
        public async Task<bool> getService()
        {
            bool status;
            if (connectedFlag == true) { return (false); }
            if (BLEDevice != null)
            {
                GattDeviceServicesResult gattDeviceServicesResult = await BLEDevice.GetGattServicesForUuidAsync(guidNUS);
                if ((gattDeviceServicesResult.Status == GattCommunicationStatus.Success) && (gattDeviceServicesResult.Services.Count == 1))
                {
                    serviceNUS = gattDeviceServicesResult.Services[0];
                    GattCharacteristicsResult gattCharacteristicsResult = await serviceNUS.GetCharacteristicsForUuidAsync(guidTx);
                    if ((gattCharacteristicsResult.Status == GattCommunicationStatus.Success)
                        && (gattCharacteristicsResult.Characteristics.Count > 0))
                    {
                        charTx = gattCharacteristicsResult.Characteristics[0];
                        status = true;
                    }
                    else
                    {
                        status = false;
                    }
                }
                else
                {
                    status = false;
                }
            }
            else
            {
                status = false;
            }
            return (status);
        }

        /// <summary>
        /// Writes Notify to the Tx characteristic's client configuration descriptor. Only after
        /// that succeeds does it start receiving and set connectedFlag; any exception gives false.
        /// </summary>
        public async Task<bool> setCharTx()
        {
            bool status;
            if (connectedFlag == true)
            {
                return (false);
            }
            try
            {
                if (charTx == null)
                {
                    return (false);
                }
                GattCommunicationStatus status1 = await charTx.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.Notify);
                if (status1 == GattCommunicationStatus.Success)
                {
                    // Emptied before subscribing so leftover bytes from an earlier session do not
                    // start the first new message.
                    buffer.reset();
                    charTx.ValueChanged += charTxValueChanged;
                    connectedFlag = true;
                    status = true;
                }
                else
                {
                    status = false;
                }
            }
            catch (Exception)
            {
                status = false;
            }
            return (status);
        }

        /// <summary>
        /// Stops notifications and drops charTx but leaves connectedFlag set. It returns false only
        /// when there was no characteristic.
        /// </summary>
        public async Task<bool> removeCharTx()
        {
            bool status;
            if (charTx != null)
            {
                try
                {
                    await charTx.WriteClientCharacteristicConfigurationDescriptorAsync(GattClientCharacteristicConfigurationDescriptorValue.None);
                }
                catch{}
                charTx.ValueChanged -= charTxValueChanged;
                charTx = null;
                status = true;
            }
            else
            {
                status = false;
            }
            return (status);
        }

        public void startDeviceWatcher()
        {
            if (DeviceWatcher == null)
            {
                // Only devices that advertise the guidNUS service match this selector.
                DeviceWatcher = DeviceInformation.CreateWatcher(GattDeviceService.GetDeviceSelectorFromUuid(guidNUS));
                DeviceWatcher.Added += DeviceWatcherAdded;
                DeviceWatcher.Start();
            }
        }

        /// <summary>
        /// Assigns BLEDevice directly, bypassing connectBluetoothLEDevice and its pairing; the
        /// results of getService and setCharTx are not checked. The watcher is stopped after the
        /// first device that gives a non-null object, and since DeviceWatcher stays assigned, a
        /// later startDeviceWatcher does not restart it.
        /// </summary>
        private async void DeviceWatcherAdded(DeviceWatcher sender, DeviceInformation args)
        {
            BLEDevice = await BluetoothLEDevice.FromIdAsync(args.Id);
            if (BLEDevice != null)
            {
                Console.WriteLine("Found Device " + args.Id);

                await getService();
                await setCharTx();

                DeviceWatcher.Added -= DeviceWatcherAdded;
                DeviceWatcher.Stop();
            }
        }

        /// <summary>
        /// Appends every byte of the notification to buffer. N records buffer.Count right after
        /// each newline, so it covers everything up to the last newline in this packet. For
        /// example, with two bytes left over and a packet "c\nde", N is the count after '\n', four
        /// if Count is the stored total. Those N bytes are sent as one message and "de" waits for
        /// more.
        /// </summary>
        private void charTxValueChanged(GattCharacteristic sender, GattValueChangedEventArgs e)
        {
            NUSEventArgs nus = new NUSEventArgs();
            try
            {
                bool f = false;
                int N = 0;

                DataReader reader = DataReader.FromBuffer(e.CharacteristicValue);
                byte[] input = new byte[reader.UnconsumedBufferLength];
                reader.ReadBytes(input);

                foreach (byte b in input)
                {
                    // When put reports no room, the bytes already stored stay in buffer, overFlow
                    // is raised and the rest of this packet is dropped.
                    if (buffer.put(b) == false)
                    {
                        nus.Error = true;
                        overFlow(this, nus);
                        return;
                    }
                    if (b == 0x0a)
                    {
                        N = buffer.Count;
                        f = true;
                    }
                }

                if (f == true)
                {
                    byte[] data = new byte[N];
                    for (int i = 0; i < N; i++)
                    {
                        data[i] = buffer.get();
                    }
                    // Formats the notification's timestamp down to tenths of a second.
                    string time = e.Timestamp.ToString("yyyy/MM/dd  HH:mm:ss.f");
                    nus.Data = data;
                    nus.Time = time;
                    nus.Error = false;
                    charTxReceived(this, nus);
                }
            }
            catch
            {
                // Any exception while reading or draining is reported as an error through
                // charTxReceived, with Data and Time left unset.
                nus.Error = true;
                charTxReceived(this, nus);
            }
        }

        /// <summary>
        /// Empties the collected advertisements, so the next scan starts from no known devices.
        /// </summary>
        public void clearAdvDict()
        {
            if (AdvDict != null)
            {
                AdvDict.Clear();
            }
        }
    }
}
