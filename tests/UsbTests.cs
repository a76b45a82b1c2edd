/*
 * Tests USB mode. Each test plugs one or two socat adapters at fixed link paths and starts the app
 * with the USB checkbox checked. It then drives the port list, device name and connect button,
 * writes bytes into an adapter, and checks the status, log rows and saved settings. Adapters are
 * kept in a list so Dispose can end them and remove their links, which lets every test reuse the
 * same paths. A port plugged after the app starts appears only when the port list is opened again.
 */
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using ElriVel.Properties;

/// <summary>
/// USB jobs through a pseudo-terminal from socat that stands in for the serial adapter; what a test
/// writes to socat reaches the program's port. The program runs with stubs/libptyioctl.so preloaded.
/// </summary>
public class UsbTests : IDisposable
{
    const string Port = "/dev/ttyUSB80";
    const string SecondPort = "/dev/ttyUSB81";
    /// <summary>
    /// This holds every adapter started by Plug, including ones a test has already killed.
    /// </summary>
    readonly List<Process> adapters = new List<Process>();

    public void Dispose()
    {
        // Only adapters still running are killed, and each one is waited on before its link file
        // is deleted.
        foreach (Process adapter in adapters.Where(p => !p.HasExited)) { adapter.Kill(); adapter.WaitForExit(); }
        //Kill は socat にリンクを消させないので、ここで消す
        File.Delete(Port);
        File.Delete(SecondPort);
    }

    Process Plug(string port)
    {
        // The raw mode with echo=0 passes bytes unchanged and echoes nothing back. Redirected
        // stdin is the other end, which Send writes to.
        Process adapter = Process.Start(new ProcessStartInfo("socat", "PTY,raw,echo=0,link=" + port + " STDIO") { UseShellExecute = false, RedirectStandardInput = true });
        adapters.Add(adapter);
        // This polls until socat has created the link, so the port exists before the app lists
        // ports.
        App.Wait(() => File.Exists(port) ? port : null, port);
        return adapter;
    }

    static void Send(Process adapter, string text)
    {
        // ASCII turns the frame markers into single bytes. Writing to the base stream and flushing
        // sends them at once, so a test controls where a frame is split.
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        adapter.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
        adapter.StandardInput.BaseStream.Flush();
    }

    /// <summary>
    /// Empty lines are dropped, including the one after the trailing line break.
    /// </summary>
    static string[] Log(App app) => app.Do(() => app.Get<TextBox>("textBoxLog").Lines.Where(l => l != "").ToArray());

    static App StartInUsbMode()
    {
        App app = new App();
        app.Show<CheckBox>("checkBoxUSB");
        app.Check("checkBoxUSB", true);
        return app;
    }

    static void Connect(App app, string name)
    {
        // Selecting by item needs the port to be in the list already, so it must be plugged before
        // the app starts.
        app.Do(() => app.Get<ComboBox>("comboBoxComPort").SelectedItem = Port);
        app.Do(() => app.Get<TextBox>("textBoxDeviceNameUSB").Text = name);
        app.Click("buttonConnectUSB");
    }

    [Fact]
    public void SwitchingModesListsPortsAndRestoresSavedSettings()
    {
        Plug(Port);
        // The settings are saved before the app starts so that switching to USB mode can restore
        // them.
        Settings.Default.USBCOMPort = Port;
        Settings.Default.USBDeviceName = "Meter USB";
        Settings.Default.Save();
        using (App app = StartInUsbMode())
        {
            Assert.False(app.Do(() => app.Get<CheckBox>("checkBoxBluetooth").Checked || app.Get<Button>("buttonConnectDevice").Enabled || app.Get<ListView>("listViewAdvDevices").Enabled));
            Assert.Contains(Port, app.Do(() => app.Get<ComboBox>("comboBoxComPort").Items.Cast<string>().ToArray()));
            Assert.Equal(Port, app.Text("comboBoxComPort"));
            Assert.Equal("Meter USB", app.Text("textBoxDeviceNameUSB"));

            // Checking Bluetooth clears the USB checkbox and swaps which connect button is
            // enabled.
            app.Check("checkBoxBluetooth", true);
            Assert.True(app.Do(() => !app.Get<CheckBox>("checkBoxUSB").Checked && app.Get<Button>("buttonConnectDevice").Enabled && !app.Get<Button>("buttonConnectUSB").Enabled));
        }
    }

    [Fact]
    public void ConnectReceiveAndDisconnect()
    {
        Process adapter = Plug(Port);
        using (App app = StartInUsbMode())
        {
            Connect(app, "Meter USB");
            app.WaitUntil(() => app.Get<TextBox>("textBoxStatus").Text == "USB接続", "USB接続");
            // A successful connect saves the port and device name.
            Assert.Equal(Port + "|Meter USB", Settings.Default.USBCOMPort + "|" + Settings.Default.USBDeviceName);

            // The frame is sent in two parts with a pause between them, so the program first reads
            // a partial frame. The shown value 23.45 proves that the value "2" from the first part
            // and "3.45" from the second were joined.
            Send(adapter, "\u0002TEMP [C] 2");
            Thread.Sleep(200);
            Send(adapter, "3.45\u0003\r\n");
            app.WaitUntil(() => Log(app).Length == 1, "the frame shown");
            // A line without frame markers is shown as its text, followed directly by the date
            // column.
            Send(adapter, "ERR 07\r\n");
            app.WaitUntil(() => Log(app).Length == 2, "the plain line shown");
            // The date and time change on every run, so they are matched by pattern, with one
            // decimal digit on the seconds.
            string row = @"  \d{4}/\d\d/\d\d  \d\d:\d\d:\d\d\.\d  Meter USB  USB$";
            Assert.Matches("^" + Regex.Escape("23.45".PadRight(12) + "  " + "TEMP".PadLeft(9) + "  " + "[C]".PadRight(10)) + row, Log(app)[0]);
            Assert.Matches("^ERR 07" + row, Log(app)[1]);

            // CSV loading is refused while a device is connected.
            app.Menu("csvLoadToolStripMenuItem");
            Assert.Equal("デバイスと切断してから行ってください。", app.Dialog("csvデータ読込エラー"));

            // Clicking the connect button again while connected disconnects.
            app.Click("buttonConnectUSB");
            app.WaitUntil(() => app.Get<TextBox>("textBoxStatus").Text == "未接続", "未接続");
        }
    }

    [Fact]
    public void OpeningPortListReadsPortsAgainAndKeepsChoice()
    {
        Plug(Port);
        using (App app = StartInUsbMode())
        {
            ComboBox ports = app.Get<ComboBox>("comboBoxComPort");
            app.Do(() => ports.SelectedItem = Port);
            // The second port appears only after the app has filled its list.
            Plug(SecondPort);
            // Opening the drop-down reads the ports again, and the earlier choice stays selected.
            app.Do(() => ports.DroppedDown = true);
            app.Do(() => ports.DroppedDown = false);
            Assert.Contains(SecondPort, app.Do(() => ports.Items.Cast<string>().ToArray()));
            Assert.Equal(Port, app.Text("comboBoxComPort"));
        }
    }

    [Fact]
    public void ConnectWithoutDeviceNameIsRefused()
    {
        Plug(Port);
        using (App app = StartInUsbMode())
        {
            // An empty device name is refused with a dialog, and the status stays unconnected.
            Connect(app, "");
            Assert.Equal("デバイス名を入力して下さい。", app.Dialog("USB接続エラー"));
            Assert.Equal("未接続", app.Text("textBoxStatus"));
        }
    }

    [Fact]
    public void LinkLostWhenAdapterIsUnplugged()
    {
        Process adapter = Plug(Port);
        using (App app = StartInUsbMode())
        {
            Connect(app, "Meter USB");
            app.WaitUntil(() => app.Get<TextBox>("textBoxStatus").Text == "USB接続", "USB接続");
            // Killing socat closes the pseudo-terminal under the open port, and the status changes
            // to the failure text.
            adapter.Kill();
            app.WaitUntil(() => app.Get<TextBox>("textBoxStatus").Text == "USB通信失敗", "USB通信失敗");
        }
    }
}
