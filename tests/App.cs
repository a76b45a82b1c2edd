using System.Reflection;
using ElriVel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program through Program.Main on a UI thread of its own and acts on its main form as
/// a user would: clicks, selections and answers to the dialogs it opens.
/// </summary>
sealed class App : IDisposable
{
    public readonly Form1 Form;
    readonly Thread ui;

    public App()
    {
        ui = new Thread(() => typeof(Form1).Assembly.EntryPoint.Invoke(null, null));
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
        Form = (Form1)Wait(() => Application.OpenForms.OfType<Form1>().FirstOrDefault(f => f.Visible), "the main window");
    }

    public T Do<T>(Func<T> action) => (T)Form.Invoke(action);

    public void Do(Action action) => Form.Invoke(action);

    public T Get<T>(string name) where T : Control => (T)Form.Controls.Find(name, true)[0];

    public string Text(string name) => Do(() => Get<Control>(name).Text);

    /// <summary>Brings the tab that holds the control to the front, as a user does before using it.</summary>
    public T Show<T>(string name) where T : Control
    {
        return Do(() =>
        {
            T c = Get<T>(name);
            for (Control p = c.Parent; p != null; p = p.Parent)
            {
                if (p is TabPage page) { ((TabControl)page.Parent).SelectedTab = page; }
            }
            return c;
        });
    }

    /// <summary>Clicks the button on its tab; a dialog it opens does not block.</summary>
    public void Click(string name)
    {
        Button button = Show<Button>(name);
        Do(() => Form.BeginInvoke(new Action(() => button.PerformClick())));
        Do(() => { });
    }

    /// <summary>Selects the row of the device list that holds this Bluetooth address.</summary>
    public void SelectDevice(string address)
    {
        ListView list = Show<ListView>("listViewAdvDevices");
        Do(() => list.Items.Cast<ListViewItem>().First(i => i.SubItems[2].Text == address).Selected = true);
    }

    /// <summary>Clicks a menu item such as csvデータ保存; a dialog it opens does not block.</summary>
    public void Menu(string name)
    {
        Do(() =>
        {
            ToolStripItem item = Form.MainMenuStrip.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()).First(i => i.Name == name);
            Form.BeginInvoke(new Action(() => item.PerformClick()));
        });
    }

    public void Check(string name, bool check) => Do(() => Get<CheckBox>(name).Checked = check);

    /// <summary>Waits for the dialog with this caption, reads what it shows, closes it as its OK button would and returns the text.</summary>
    public string Dialog(string caption)
    {
        Form dialog = Wait(() => Do(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == caption && f.Visible)), "dialog " + caption);
        return Do(() =>
        {
            FieldInfo message = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            string shown = message != null ? (string)message.GetValue(dialog) : string.Join("\n", Descendants(dialog).Select(c => c.Text));
            dialog.Close();
            return shown;
        });
    }

    /// <summary>Answers the open file dialog with this path, as typing it and pressing Open would.</summary>
    public void OpenFile(string path)
    {
        Form dialog = Wait(() => Do(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Open" && f.Visible)), "the file dialog");
        Do(() =>
        {
            Control[] all = Descendants(dialog).ToArray();
            all.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            all.OfType<Button>().First(b => b.Text == "Open").PerformClick();
        });
    }

    public void WaitUntil(Func<bool> condition, string what)
    {
        Wait(() => Do(condition) ? "" : null, what);
    }

    public static T Wait<T>(Func<T> probe, string what) where T : class
    {
        for (int i = 0; i < 200; i++)
        {
            T found = probe();
            if (found != null) { return found; }
            Thread.Sleep(50);
        }
        throw new TimeoutException("waited in vain for " + what);
    }

    static IEnumerable<Control> Descendants(Control c)
    {
        foreach (Control k in c.Controls)
        {
            yield return k;
            foreach (Control d in Descendants(k)) { yield return d; }
        }
    }

    public void Dispose()
    {
        foreach (Form open in Do(() => Application.OpenForms.Cast<Form>().Where(f => f != Form).ToList()))
        {
            Do(() => open.Close());
        }
        Do(() => Form.Close());
        ui.Join(10000);
    }
}
