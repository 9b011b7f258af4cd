using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NeverMap;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a test on its own UI thread with a freshly started program (its settings file removed
/// first). Message boxes are recorded and closed; other screens are answered by the handlers the
/// test queues with When, in order, as they appear.
/// </summary>
public class Ui
{
    public static readonly string ProgramDir = Path.GetDirectoryName(typeof(MainForm).Assembly.Location);
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    public MainForm Main;
    public readonly List<string> Messages = new List<string>();
    readonly List<KeyValuePair<Func<Form, bool>, Action<Form>>> handlers = new List<KeyValuePair<Func<Form, bool>, Action<Form>>>();
    readonly HashSet<Form> seen = new HashSet<Form>();
    readonly HashSet<Form> recorded = new HashSet<Form>();
    readonly Dictionary<Form, DateTime> shown = new Dictionary<Form, DateTime>();
    Exception failure;

    public static void Run(Action<Ui> body)
    {
        Exception error = null;
        Ui ui = new Ui();
        Thread thread = new Thread(() =>
        {
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            try
            {
                File.Delete(Path.Combine(ProgramDir, "property.txt"));
                ui.Main = new MainForm();
                ui.Main.Show();
                timer.Tick += (s, e) => ui.Answer();
                timer.Start();
                ui.Pump(300);
                body(ui);
                if (ui.failure != null) throw ui.failure;
                Assert.Empty(ui.handlers);
            }
            catch (Exception e) { error = e; }
            timer.Dispose();
            if (ui.Main != null) ui.Main.Dispose();
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        if (!thread.Join(300000))
        {
            string open = string.Join(", ", new List<Form>(OpenForms()).ConvertAll(f => f.GetType().Name));
            thread.Abort();
            throw new TimeoutException("the UI test did not finish; open: " + open + "; messages: " + string.Join(" / ", ui.Messages));
        }
        if (error != null) throw new TargetInvocationException(error);
    }

    void Answer()
    {
        // A message box is closed on every tick until it goes (one closed before it is up stays
        // open); screens are answered only once no message box is up.
        bool box = false;
        foreach (Form form in new List<Form>(OpenForms()))
        {
            if (!form.Visible || form.GetType().Name != "MessageBoxForm") continue;
            if (recorded.Add(form)) Messages.Add(Get<string>(form, "msgbox_text"));
            form.Close();
            box = true;
        }
        if (box) return;
        foreach (Form form in new List<Form>(OpenForms()))
        {
            if (!form.Visible) { shown.Remove(form); continue; }
            if (form == Main || seen.Contains(form)) continue;
            // Answered once activated (every screen hides the main form when activated, where
            // many do their work), or three seconds after it shows: Mono does not always
            // activate a screen opened right after another closed.
            if (!shown.ContainsKey(form)) shown[form] = DateTime.Now;
            if (Main.Visible && form.GetType().Name != "DialogForm" && DateTime.Now < shown[form].AddSeconds(3)) continue;
            int i = handlers.FindIndex(h => h.Key(form));
            if (i < 0) continue;
            seen.Add(form);
            EventHandler closed = null;
            closed = (s, e) => { seen.Remove(form); form.Closed -= closed; };
            form.Closed += closed;
            Action<Form> action = handlers[i].Value;
            handlers.RemoveAt(i);
            Main.BeginInvoke((MethodInvoker)(() =>
            {
                try { action(form); }
                catch (Exception e) { if (failure == null) failure = e; form.Close(); }
            }));
        }
    }

    static IEnumerable<Form> OpenForms()
    {
        foreach (Form f in Application.OpenForms) yield return f;
    }

    /// <summary>Answers the next screen of type T that appears.</summary>
    public void When<T>(Action<T> action) where T : Form
    {
        handlers.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f is T, f => action((T)f)));
    }

    /// <summary>Answers the next file dialog: picks the file (or cancels with null) and hands
    /// the dialog to look at first.</summary>
    public void WhenFileDialog(FileDialog dialog, string file, Action<FileDialog> look = null)
    {
        handlers.Add(new KeyValuePair<Func<Form, bool>, Action<Form>>(f => f.GetType().Name == "DialogForm", f =>
        {
            if (look != null) look(dialog);
            if (file == null) { Get<Button>(dialog, "cancelButton").PerformClick(); return; }
            Get<ComboBox>(dialog, "fileNameComboBox").Text = file;
            Get<Button>(dialog, "openSaveButton").PerformClick();
        }));
    }

    /// <summary>Closes a screen as a user would, once what it has queued has run.</summary>
    public void Close(Form form)
    {
        Pump(200);
        form.Close();
    }

    public void Pump(int ms)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
    }

    /// <summary>Pumps until the condition holds, or fails after a minute (room for a slow, busy machine).</summary>
    public void Until(Func<bool> condition)
    {
        DateTime end = DateTime.Now.AddSeconds(60);
        while (!condition())
        {
            Assert.True(DateTime.Now < end, "timed out waiting");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    public static T Get<T>(object owner, string field)
    {
        for (Type t = owner.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, Any);
            if (f != null) return (T)f.GetValue(owner);
        }
        throw new MissingFieldException(owner.GetType().Name, field);
    }

    public static object Call(object owner, string method, params object[] args)
    {
        try { return owner.GetType().GetMethod(method, Any).Invoke(owner, args); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    /// <summary>Clicks a menu item of a screen, by its field name.</summary>
    public static void Click(object owner, string menuItem)
    {
        Get<MenuItem>(owner, menuItem).PerformClick();
    }

    /// <summary>Selects the third result, toggles to the search box, runs a search that finds
    /// nothing and toggles back: the saved selection is not restored on the empty list.</summary>
    public void ToggleBackAfterSearchFindingNothing(Form form, TextBox text, ListBox list, string query)
    {
        list.SelectedIndex = 2;
        Until(() => list.Focused);
        Click(form, "toggleMenu");
        text.Text = query;
        Key(text, Keys.Return);
        Until(() => text.Focused);
        Click(form, "toggleMenu");
        Assert.Equal(-1, list.SelectedIndex);
    }

    /// <summary>Presses a key on a control: its KeyDown handlers run as for a real key.</summary>
    public static void Key(Control control, Keys key)
    {
        typeof(Control).GetMethod("OnKeyDown", Any).Invoke(control, new object[] { new KeyEventArgs(key) });
    }

}
