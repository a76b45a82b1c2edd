using System.Collections.Concurrent;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using ElriVel;

/// <summary>
/// Bluetooth jobs through the stand-in of stubs/: the devices file and the FIFOs that the devices
/// send from are written here.
/// </summary>
public class BluetoothTests : IDisposable
{
    /// <summary>
    /// One reading framed by STX and ETX and ended by CRLF.
    /// </summary>
    const string Frame = "\u0002TEMP [C] 23.45\u0003\r\n";
    /// <summary>
    /// Tail of each log and CSV row: date, time with tenths, device name and link type, each pair
    /// split by two spaces.
    /// </summary>
    const string Row = @"\d{4}/\d\d/\d\d  \d\d:\d\d:\d\d\.\d  THERMO-1  Bluetooth";
    readonly string dir = Path.Combine(Path.GetTempPath(), "elrivel-" + Guid.NewGuid());
    readonly string devices;
    readonly string home = Environment.CurrentDirectory;

    public BluetoothTests()
    {
        Directory.CreateDirectory(dir);
        devices = Path.Combine(dir, "devices.txt");
        // The middle device advertises no name; the tests expect only the two named ones in the
        // list.
        File.WriteAllLines(devices, new[] { "123456789012,THERMO-1,-60," + Fifo("thermo"), "223456789012,,-70," + Fifo("nameless"), "323456789012,PROBE-2,-55," + Fifo("probe") });
        Environment.SetEnvironmentVariable("ELRIVEL_BLE_DEVICES", devices);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("ELRIVEL_BLE_DEVICES", null);
        // CsvSaveWritesReadingsOldestFirst moves the working folder into dir, so it is put back
        // before dir is deleted.
        Environment.CurrentDirectory = home;
        Directory.Delete(dir, true);
    }

    string Fifo(string name)
    {
        string path = Path.Combine(dir, name);
        // mkfifo makes a named pipe; the stub reads it like a file, and a read returns 0 once
        // every writer has closed it.
        Process.Start("mkfifo", path).WaitForExit();
        return path;
    }

    /// <summary>Opens the device's data for writing; this waits until the program reads it.</summary>
    Stream Open(string name)
    {
        // Opening a FIFO for writing blocks until a reader opens it, so the open runs on a task
        // and the 10 s limit catches a program that never started notifications.
        Task<FileStream> open = Task.Run(() => new FileStream(Path.Combine(dir, name), FileMode.Open, FileAccess.Write, FileShare.ReadWrite));
        Assert.True(open.Wait(10000), "the program never read " + name);
        return open.Result;
    }

    static void Send(Stream device, string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        device.Write(bytes, 0, bytes.Length);
        device.Flush();
    }

    static string[] Log(App app) => app.Do(() => app.Get<TextBox>("textBoxLog").Lines.Where(l => l != "").ToArray());

    /// <summary>Starts the program, selects THERMO-1 in the list and connects to it.</summary>
    App Connect(out Stream device)
    {
        App app = new App();
        ListView list = app.Get<ListView>("listViewAdvDevices");
        app.WaitUntil(() => list.Items.Count == 2, "the named devices listed");
        app.SelectDevice("123456789012");
        app.Click("buttonConnectDevice");
        app.WaitUntil(() => app.Get<TextBox>("textBoxStatus").Text == "Bluetooth接続", "Bluetooth接続");
        device = Open("thermo");
        return app;
    }

    [Fact]
    public void ScanListsNamedDevicesAndListClearEmptiesIt()
    {
        using (App app = new App())
        {
            ListView list = app.Get<ListView>("listViewAdvDevices");
            app.WaitUntil(() => list.Items.Count == 2, "the named devices listed");
            Thread.Sleep(1500);     //2 回目のアドバタイズは行を増やさずに更新する
            Assert.Equal(new[] { "THERMO-1|-60|123456789012", "PROBE-2|-55|323456789012" },
                app.Do(() => list.Items.Cast<ListViewItem>().Select(i => i.Text + "|" + i.SubItems[1].Text + "|" + i.SubItems[2].Text).ToArray()));
            app.SelectDevice("323456789012");
            app.WaitUntil(() => app.Get<TextBox>("textBoxSelectedDevice").Text == "PROBE-2", "選択デバイス名 filled");

            // Emptying the file before clearing keeps the next advertisement round from refilling
            // the list, so the count read at once is 0.
            File.WriteAllText(devices, "");
            app.Click("buttonClearListView");
            Assert.Equal("0|", app.Do(() => list.Items.Count + "|" + app.Get<TextBox>("textBoxSelectedDevice").Text));
        }
    }

    [Fact]
    public void ConnectWithoutSelectionIsRefused()
    {
        using (App app = new App())
        {
            app.Click("buttonConnectDevice");
            Assert.Equal("デバイスが選択されていません。", app.Dialog("Bluetooth接続エラー"));
            Assert.Equal("未接続", app.Text("textBoxStatus"));
        }
    }

    [Fact]
    public void ConnectReceiveAndDisconnect()
    {
        using (App app = Connect(out Stream device))
        using (device)
        {
            Assert.Equal("切断", app.Text("buttonConnectDevice"));
            // The first 8 characters (STX, TEMP and [C) hold no newline, so nothing may show until
            // the rest arrives; the pause lets them arrive as a separate notification.
            Send(device, Frame.Substring(0, 8));
            Thread.Sleep(200);
            Send(device, Frame.Substring(8));
            app.WaitUntil(() => Log(app).Length == 1, "the frame shown");
            Send(device, "ERR 07\r\n");
            app.WaitUntil(() => Log(app).Length == 2, "the plain line shown");
            string[] log = Log(app);
            // Worked row: 23.45 padded right to 12, TEMP padded left to 9, [C] padded right to 10,
            // then the Row tail, each joined by two spaces.
            Assert.Matches("^" + Regex.Escape("23.45".PadRight(12) + "  " + "TEMP".PadLeft(9) + "  " + "[C]".PadRight(10) + "  ") + Row + "$", log[0]);
            Assert.Matches("^ERR 07  " + Row + "$", log[1]);

            app.Click("buttonConnectDevice");
            app.WaitUntil(() => app.Get<TextBox>("textBoxStatus").Text == "未接続", "未接続");
            app.WaitUntil(() => app.Get<ListView>("listViewAdvDevices").Items.Count == 2, "the list filled again");
        }
    }

    [Fact]
    public void LinkLostWhenDataEnds()
    {
        using (App app = Connect(out Stream device))
        {
            // Closing the only writer makes the stub's read return 0, so its peripheral drops the
            // link and the status must turn to Bluetooth通信失敗.
            device.Dispose();
            app.WaitUntil(() => app.Get<TextBox>("textBoxStatus").Text == "Bluetooth通信失敗", "Bluetooth通信失敗");
        }
    }

    [Fact]
    public void OverflowShowsDialogAndClearsBuffer()
    {
        using (App app = Connect(out Stream device))
        using (device)
        {
            // 520 bytes without a newline are meant to overflow the receive buffer; only the
            // following line may then be shown.
            Send(device, new string('A', 520));
            Assert.Contains("Bluetooth受信バッファが溢れています。", app.Dialog(""));
            Send(device, "OK 1\r\n");
            app.WaitUntil(() => Log(app).Length == 1, "the line after the overflow");
            Assert.Matches("^OK 1  " + Row + "$", Log(app)[0]);
        }
    }

    [Fact]
    public void CsvSaveWritesReadingsOldestFirst()
    {
        Environment.CurrentDirectory = dir;
        using (App app = Connect(out Stream device))
        using (device)
        {
            Send(device, Frame);
            app.WaitUntil(() => Log(app).Length == 1, "the frame shown");
            Send(device, "ERR 07\r\n");
            app.WaitUntil(() => Log(app).Length == 2, "the plain line shown");
            app.Menu("csvSaveToolStripMenuItem");
            // The success dialog names the file, matched here as 14 digits plus .csv.
            string file = Regex.Match(app.Dialog("csvデータ保存成功"), @"\d{14}\.csv").Value;
            string[] rows = File.ReadAllLines(Path.Combine(dir, file));
            Assert.Equal(3, rows.Length);
            Assert.Equal("Value,Mode,Unit,Date,Time,DeviceName,ConnectionType", rows[0]);
            // Row's two-space separators become commas here; the plain line leaves Mode and Unit
            // empty.
            Assert.Matches("^23.45,TEMP,\\[C\\]," + Row.Replace("  ", ",") + "$", rows[1]);
            Assert.Matches("^ERR 07,,," + Row.Replace("  ", ",") + "$", rows[2]);

            app.Click("buttonClearLog");
            app.Menu("csvSaveToolStripMenuItem");
            Assert.Equal("保存するデータがありません。", app.Dialog("csvデータ保存エラー"));
            Assert.Single(Directory.GetFiles(dir, "*.csv"));
        }
    }

    [Fact]
    public void DeviceWatcherConnectsAndDeliversLines()
    {
        // Replaces the devices file so the watcher finds one device, and drives BLE_NUS without
        // any form.
        File.WriteAllText(devices, "423456789012,WATCHED,-50," + Fifo("watched") + "\n");
        BLE_NUS ble = new BLE_NUS();
        BlockingCollection<string> lines = new BlockingCollection<string>();
        ble.charTxReceived += (s, e) => lines.Add(Encoding.ASCII.GetString(e.Data));
        ble.connectionStatusChanged += (s, e) => { };
        ble.startDeviceWatcher();
        using (Stream device = Open("watched"))
        {
            Send(device, "12.5\r\n");
            Assert.True(lines.TryTake(out string line, 10000));
            Assert.Equal("12.5\r\n", line);
        }
    }
}
