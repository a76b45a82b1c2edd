using System;
using System.IO.Ports;
using System.Threading.Tasks;

namespace ElriVel
{
    class USB
    {
        SerialPort port;
        Task readTask;
        bool connectedFlag;
        public CircularBuffer<byte> buffer = new CircularBuffer<byte>(512);

        public event EventHandler<USBEventArgs> Received;
        public event EventHandler<USBEventArgs> connectionStatusChanged;
        public event EventHandler<USBEventArgs> overFlow;

        public USB()
        {
            port = null;
            readTask = null;
            connectedFlag = false;
        }

        public string[] getPorts()
        {
            return (SerialPort.GetPortNames());
        }

        /// <summary>
        /// Opens the port with SerialPort's defaults (9600 8N1). A port that is missing or busy
        /// returns false.
        /// </summary>
        public Task<bool> connectAsync(string portName)
        {
            bool status;
            if (connectedFlag == true) { return (Task.FromResult(false)); }
            try
            {
                port = new SerialPort(portName);
                // Read wakes up at this interval, so disconnectAsync can stop the loop.
                port.ReadTimeout = 100;
                port.Open();
                buffer.reset();
                connectedFlag = true;
                // Mono's SerialPort never raises DataReceived, so a loop reads the port.
                readTask = Task.Run(() => readLoop(port));
                status = true;
            }
            catch (Exception)
            {
                port = null;
                status = false;
            }
            return (Task.FromResult(status));
        }

        public async Task<bool> disconnectAsync()
        {
            connectedFlag = false;
            if (readTask != null)
            {
                await readTask;
                readTask = null;
            }
            if (port != null)
            {
                try { port.Close(); }
                catch { }
                port = null;
            }
            return (true);
        }

        private void readLoop(SerialPort sp)
        {
            byte[] input = new byte[64];
            while (connectedFlag == true)
            {
                int n = 0;
                try
                {
                    n = sp.Read(input, 0, input.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception) { }
                // A failed read, or 0 bytes, which Mono returns once the device is unplugged.
                // The loop ends and Form1 shows USB通信失敗.
                if (n == 0)
                {
                    if (connectedFlag == true)
                    {
                        USBEventArgs usb = new USBEventArgs();
                        usb.Error = true;
                        connectionStatusChanged(this, usb);
                    }
                    return;
                }
                received(input, n);
            }
        }

        /// <summary>
        /// The same line rule as BLE_NUS.charTxValueChanged: bytes are appended to the ring
        /// buffer, and only the part up to and including the last newline is delivered.
        /// </summary>
        private void received(byte[] input, int length)
        {
            USBEventArgs usb = new USBEventArgs();
            bool f = false;
            int N = 0;

            for (int i = 0; i < length; i++)
            {
                // On overflow the rest of this read is dropped.
                if (buffer.put(input[i]) == false)
                {
                    usb.Error = true;
                    overFlow(this, usb);
                    return;
                }
                if (input[i] == 0x0a)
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
                // Two spaces between date and time, as DisplayData splits on them.
                usb.Data = data;
                usb.Time = DateTime.Now.ToString("yyyy/MM/dd  HH:mm:ss.f");
                usb.Error = false;
                Received(this, usb);
            }
        }
    }
}
