using System.Collections.Concurrent;
using System.Reflection;
using ElriVel;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the program through Program.Main and acts on its main form as a user would: clicks,
/// selections and answers to the dialogs it opens. Every start runs on one UI thread, as Mono's
/// WindowsFormsSynchronizationContext posts to the first thread that used it.
/// </summary>
sealed class App : IDisposable
{
    static readonly BlockingCollection<Action> starts = new BlockingCollection<Action>();
    static readonly Thread ui = StartUiThread();
    public readonly Form1 Form;
    readonly ManualResetEventSlim ended = new ManualResetEventSlim();

    // A window that lives as long as the UI thread. With it, Mono's message loop ends when the main
    // form closes (without it a start now and then slept on); it also wakes a loop that sleeps on.
    static Control waker;

    static Thread StartUiThread()
    {
        Thread thread = new Thread(() =>
        {
            waker = new Control();
            waker.CreateControl();
            foreach (Action start in starts.GetConsumingEnumerable()) { start(); }
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        return thread;
    }

    public App()
    {
        starts.Add(() =>
        {
            try { typeof(Form1).Assembly.EntryPoint.Invoke(null, null); }
            finally { ended.Set(); }
        });
        Form = (Form1)Wait(() =>
        {
            try { return Application.OpenForms.OfType<Form1>().FirstOrDefault(f => f.Visible); }
            catch (InvalidOperationException) { return null; }     //UIスレッドがフォームを追加中
        }, "the main window");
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
        Form dialog = Shown(caption);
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
        Form dialog = Shown("Open");
        Do(() =>
        {
            Control[] all = Descendants(dialog).ToArray();
            all.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            all.OfType<Button>().First(b => b.Text == "Open").PerformClick();
        });
    }

    /// <summary>
    /// Waits for the dialog with this caption. Mono handles messages while it maps a dialog's
    /// window, before its modal loop runs, and a close handled then is lost; so it waits a moment.
    /// </summary>
    Form Shown(string caption)
    {
        Form dialog = Wait(() => Do(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == caption && f.Visible)), "dialog " + caption);
        Thread.Sleep(300);
        return dialog;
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
        for (int i = 0; i < 50 && !ended.Wait(200); i++)
        {
            waker.BeginInvoke(new Action(() => { }));
        }
        Assert.True(ended.IsSet, "the program did not end");
    }
}
