/*
 * Tests the main form through the App helper: the startup status and Bluetooth mode, CSV loading
 * into the log, clearing the log, and the version and manual dialogs. Each test creates its own
 * App inside using so it is disposed at the end. The CSV tests write a temporary file before
 * loading it and delete it afterwards.
 */
using System.Text;

public class FormTests
{
    [Fact]
    public void StartShowsUnconnectedBluetoothMode()
    {
        using (App app = new App())
        {
            Assert.Equal("未接続", app.Text("textBoxStatus"));
            Assert.True(app.Do(() => app.Get<CheckBox>("checkBoxBluetooth").Checked));
            // At startup the USB connect button and port list are both disabled.
            Assert.False(app.Do(() => app.Get<Button>("buttonConnectUSB").Enabled || app.Get<ComboBox>("comboBoxComPort").Enabled));
        }
    }

    [Fact]
    public void CsvLoadShowsRowsInDisplayLayoutAndStopsAtBadRow()
    {
        string file = Path.GetTempFileName();
        using (App app = new App())
        {
            // The first row is a full reading, while the second has empty Mode and Unit fields and
            // shows the other row layout.
            File.WriteAllLines(file, new[] { "Value,Mode,Unit,Date,Time,DeviceName,ConnectionType",
                "23.5,TEMP,[C],2026/12/01,10:00:00.1,Meter,Bluetooth", "ERR 7,,,2026/12/01,10:00:01.2,Meter,USB" }, Encoding.UTF8);
            app.Menu("csvLoadToolStripMenuItem");
            app.OpenFile(file);
            // Each row ends with a line break, so two rows give three Lines entries, the last one
            // empty.
            app.WaitUntil(() => app.Get<TextBox>("textBoxLog").Lines.Length > 2, "the loaded rows");
            // A full row pads the value to 12, right-aligns the mode in 9 and pads the unit to 10,
            // with two spaces between columns. A row without mode pads its value to 12+2+9+2+10+2
            // = 37, so both dates start in the same column.
            Assert.Equal("23.5".PadRight(12) + "  " + "TEMP".PadLeft(9) + "  " + "[C]".PadRight(10) + "  2026/12/01  10:00:00.1  Meter  Bluetooth\r\n"
                + "ERR 7".PadRight(37) + "2026/12/01  10:00:01.2  Meter  USB\r\n", app.Text("textBoxLog"));

            // The third row has only three fields, so loading stops at it.
            File.WriteAllLines(file, new[] { "Value,Mode,Unit,Date,Time,DeviceName,ConnectionType",
                "1.0,TEMP,[C],2026/12/01,10:00:00.1,Meter,USB", "2.0,TEMP,[C]" }, Encoding.UTF8);
            app.Menu("csvLoadToolStripMenuItem");
            app.OpenFile(file);
            Assert.Contains("読み込めない形式", app.Dialog("csvデータ読込エラー"));
            // The log now begins with the new file's first row, so the earlier rows were cleared
            // before this load.
            Assert.StartsWith("1.0 ", app.Text("textBoxLog"));
            // Only the row before the bad one remains.
            Assert.Single(app.Do(() => app.Get<TextBox>("textBoxLog").Lines), l => l != "");
        }
        File.Delete(file);
    }

    [Fact]
    public void ClearLogEmptiesIt()
    {
        string file = Path.GetTempFileName();
        // The single data row uses the short layout with no mode or unit.
        File.WriteAllLines(file, new[] { "header", "ERR,,,d,t,n,USB" });
        using (App app = new App())
        {
            app.Menu("csvLoadToolStripMenuItem");
            app.OpenFile(file);
            app.WaitUntil(() => app.Get<TextBox>("textBoxLog").Text != "", "the loaded row");
            app.Click("buttonClearLog");
            Assert.Equal("", app.Text("textBoxLog"));
        }
        File.Delete(file);
    }

    [Fact]
    public void VersionInfoShowsRevision()
    {
        using (App app = new App())
        {
            app.Menu("VerInfoToolStripMenuItem");
            Assert.Contains("Rev1.2", app.Dialog("バージョン情報"));
        }
    }

    [Fact]
    public void ManualOpensForm2Modally()
    {
        using (App app = new App())
        {
            app.Menu("ManualToolStripMenuItem");
            Assert.Contains("デバイス名を入力して「接続」", app.Dialog("簡易操作説明"));
            // Only the main form is left open once the manual dialog is answered, and the status
            // check confirms that the main form still responds.
            app.WaitUntil(() => Application.OpenForms.Count == 1, "Form2 closed");
            Assert.Equal("未接続", app.Text("textBoxStatus"));
        }
    }
}
