// Runs each test through a real AxChart on a shown form, joined to the stand-in control as a host joins it.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxCHARTLib;
using CHARTLib;

static class Tests
{
    /// <summary>
    /// Counts kept by Run across all tests; Main turns them into the exit code, which is 0 only
    /// when none failed.
    /// </summary>
    static int passed, failed;

    [STAThread]
    static int Main()
    {
        // Guard runs without a form or hosting, since it checks an AxChart that has no control
        // attached; every other test goes through Shown.
        Run("guard without a control", Guard);
        Shown("attach", Attach);
        Shown("Mode and LangID", ModeAndLangID);
        Shown("cell and flow editing", Editing);
        Shown("alignment", Alignment);
        Shown("save and load", Persistence);
        Shown("SetConnectionString", ConnectionString);
        Shown("events and the cId round trip", Events);
        Shown("refused edits", RefusedEdits);
        Shown("ExportToPicture and the background dialog", ExportAndBackground);
        Shown("element dialog", ElementDialog);
        Console.WriteLine(passed + " passed, " + failed + " failed");
        return failed == 0 ? 0 : 1;
    }

    /// <summary>
    /// Catches any failure so the remaining tests still run. The inner exception's message is
    /// printed because failures raised through reflection, such as in Click or the hosting calls,
    /// arrive wrapped.
    /// </summary>
    static void Run(string name, Action test)
    {
        try { test(); passed++; }
        catch (Exception e) { failed++; Console.WriteLine("FAIL " + name + ": " + (e.InnerException ?? e).Message); }
    }

    static void Shown(string name, Action<AxChart, Chart> test)
    {
        Run(name, () =>
        {
            using (Form form = new Form())
            {
                AxChart ax = new AxChart { Dock = DockStyle.Fill };
                Chart chart = new Chart();
                form.Controls.Add(ax);
                // Join needs ax to be on the form already, as it looks the form up to hook Shown
                // and FormClosed.
                ComHosting.Join(ax, chart);
                form.Show();
                // Processes pending messages so that the work Join hung on Shown has run before
                // the test starts: creating the sink, handing it to the chart and placing the
                // chart inside ax. Without the sink, no event reaches AxChart's handlers.
                Application.DoEvents();
                // Closing in finally runs Join's FormClosed handler, which detaches the sink, even
                // when the test fails.
                try { test(ax, chart); }
                finally { form.Close(); }
            }
        });
    }

    static void Check(bool ok, string what)
    {
        if (!ok) throw new Exception(what);
    }

    static void Guard()
    {
        AxChart ax = new AxChart();
        // Each action must throw InvalidActiveXStateException. One that returns reaches the plain
        // exception below, which the catch does not take, so the test fails.
        foreach (Action a in new Action[] { () => ax.Mode.ToString(), () => ax.LangID = "en", () => ax.NewCell(enumElementType.Step) })
        {
            try { a(); throw new Exception("no InvalidActiveXStateException"); }
            catch (AxHost.InvalidActiveXStateException) { }
        }
    }

    static void Attach(AxChart ax, Chart chart)
    {
        enumElementType? seen = null;
        ax.SelectItemChanged += (s, e) => seen = e.nType;
        // NewCell selects the new cell, and that selection fires SelectItemChanged through the
        // sink that Join advised.
        Check(ax.NewCell(enumElementType.Decision) && seen == enumElementType.Decision, "NewCell's event did not reach AxChart");
    }

    static void ModeAndLangID(AxChart ax, Chart chart)
    {
        ax.LangID = "zh-CN";
        ax.Mode = enumRunningMode.Run;
        Check(ax.LangID == "zh-CN" && ax.Mode == enumRunningMode.Run, "Mode or LangID not kept");
        // Run mode makes the chart refuse every edit, so NewCell returns false.
        Check(!ax.NewCell(enumElementType.Step), "run mode took an edit");
    }

    static void Editing(AxChart ax, Chart chart)
    {
        ax.NewCell(enumElementType.Step);
        ax.NewCell(enumElementType.Step);
        // The first cell sits at (10,10) with size 80x40. The second starts there, overlaps, and
        // moves right by 100 to (110,10), since 90+100 is within 500.
        Check(chart.Cells.Count == 2 && !chart.Cells[0].Bounds.IntersectsWith(chart.Cells[1].Bounds), "cells overlap");
        object id = chart.Cells[1].Id;
        Check(ax.SetCellEnabled(ref id, 0) && !chart.Cells[1].Enabled, "cell not disabled");
        Check(ax.AddMouldToFlow(3, "M3", "v"), "mould refused");
        ax.ClearAll();
        // ClearAll marks the flow changed even though it leaves it empty.
        Check(chart.Cells.Count == 0 && ax.bNeedSave(), "flow not cleared");
    }

    static void Alignment(AxChart ax, Chart chart)
    {
        ax.NewCell(enumElementType.Step);
        ax.NewCell(enumElementType.Step);
        Rectangle selected = chart.Cells[1].Bounds;
        // Bounds is a field, so this changes the stored cell. Cell 1 is the selected one, as the
        // last NewCell selected it.
        chart.Cells[0].Bounds.Height = 70;
        // Bottom moves cell 0 to Y = 50 - 70 = -20, so its bottom matches 50; Left then sets its X
        // to 110. SameHeight below gives it height 40 again.
        ax.SetElementAlign(enumElementAlignType.Bottom);
        ax.SetElementAlign(enumElementAlignType.Left);
        Check(chart.Cells[0].Bounds.Bottom == selected.Bottom && chart.Cells[0].Bounds.X == selected.X, "edges not aligned");
        ax.SetElementWHAlign(enumElementWHAlignType.SameHeight);
        Check(chart.Cells[0].Bounds.Height == selected.Height, "heights differ");
    }

    static void Persistence(AxChart ax, Chart chart)
    {
        ax.NewCell(enumElementType.Decision);
        object id = chart.Cells[0].Id;
        ax.SetCellEnabled(ref id, 0);
        ax.AddMouldToFlow(7, "M7", "v7");
        object path = Path.Combine(Path.GetTempPath(), "axchart-test.xml"), text = null;
        // Saving clears the changed flag that the edits set.
        Check(ax.bNeedSave() && ax.Save(ref path, enumAccessType.File) && !ax.bNeedSave(), "file not saved");
        object missing = "/no/such/folder/flow.xml";
        Check(!ax.Save(ref missing, enumAccessType.File), "saved to a missing folder");
        ax.ClearAll();
        // Load marks the flow as loaded, which AddMouldOnLoadFlow needs, and leaves it unchanged.
        Check(ax.Load(path, enumAccessType.File) && !ax.bNeedSave(), "file not loaded");
        Check(chart.Cells.Single().Id == (string)id && !chart.Cells[0].Enabled, "cell not loaded");
        Check(ax.AddMouldOnLoadFlow(8, "v8") && ax.Save(ref text, enumAccessType.Text), "text not saved");
        // The saved text comes back through the ref argument; both the loaded mould and the added
        // one must be in it.
        Check(((string)text).Contains("v7") && ((string)text).Contains("v8"), "moulds not saved");
        ax.ClearAll();
        Check(ax.Load(text, enumAccessType.Text) && chart.Cells.Count == 1, "text not loaded");
    }

    static void ConnectionString(AxChart ax, Chart chart)
    {
        string s = "Data Source = flows.db ; User ID=me";
        ax.SetConnectionString(ref s);
        // The expected text has the spaces around keys and values dropped, the keys lowercased,
        // and the pairs joined by a single semicolon, as the chart's connection-string builder
        // writes it.
        Check(s == "data source=flows.db;user id=me", "connection string not kept: " + s);
    }

    static void Click(Chart chart, Point p)
    {
        // OnMouseClick is protected, so it is invoked by reflection; the call dispatches to
        // Chart's override.
        typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0) });
    }

    static void Events(AxChart ax, Chart chart)
    {
        // NewCell's selection event renames the new cell to "start", so the SetCellEnabled below
        // finds it only if the chart kept the id the handler set.
        ax.SelectItemChanged += (s, e) => e.cId = "start";
        ax.NewCell(enumElementType.Step);
        object id = "start";
        Check(ax.SetCellEnabled(ref id, 1), "the handler's id was not kept");
        string called = null;
        ax.Call += (s, e) => { called = e.cId; e.cId = "done"; };
        ax.Mode = enumRunningMode.Run;
        // (20,20) lies in the only cell, at (10,10,80,40). In run mode the click fires Call, whose
        // handler sees "start" and renames the cell "done".
        Click(chart, new Point(20, 20));
        Check(called == "start" && chart.Cells[0].Id == "done", "Call did not round-trip the id");
        // SetCellEnabled is refused in run mode, so the test returns to design mode to disable the
        // cell.
        ax.Mode = enumRunningMode.Design;
        id = "done";
        ax.SetCellEnabled(ref id, 0);
        ax.Mode = enumRunningMode.Run;
        called = null;
        Click(chart, new Point(20, 20));
        Check(called == null, "a disabled cell was called");
    }

    static void RefusedEdits(AxChart ax, Chart chart)
    {
        object id = "none";
        Check(!ax.SetCellEnabled(ref id, 0), "unknown id enabled");
        // No Load has succeeded yet, so there is no loaded flow to add a mould to.
        Check(!ax.AddMouldOnLoadFlow(1, "v"), "mould added with no loaded flow");
        ax.NewCell(enumElementType.Step);
        // Neither text loads: one for its root name and one for not being XML. The cell stays,
        // since Cells is replaced only after the whole flow has parsed.
        Check(!ax.Load("<notaflow/>", enumAccessType.Text) && !ax.Load("text", enumAccessType.Text) && chart.Cells.Count == 1, "loaded a non-flow");
        ax.Enable(0);
        Check(!ax.NewCell(enumElementType.Step) && !ax.AddMouldToFlow(1, "M", "v") && chart.Cells.Count == 1, "disabled control took an edit");
        ax.Enable(1);
        Check(ax.NewCell(enumElementType.Step), "enabled control refused an edit");
    }

    /// <summary>
    /// Answers the next property dialog: changes the object it shows, then clicks OK or Cancel.
    /// </summary>
    static void Answer<T>(Action<T> change, bool ok)
    {
        // Must be set up before the call that opens the dialog, as ShowDialog blocks. The timer
        // ticks on the message loop that the modal dialog runs, finds the dialog by its caption,
        // and is disposed so it answers only one dialog. T must be the type of the object the grid
        // shows. The button is clicked in finally, so a failing change still closes the dialog.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += delegate
        {
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Text == "Properties");
            if (dialog == null) return;
            timer.Dispose();
            try { change((T)dialog.Controls.OfType<PropertyGrid>().Single().SelectedObject); }
            finally { ((Button)(ok ? dialog.AcceptButton : dialog.CancelButton)).PerformClick(); }
        };
        timer.Start();
    }

    static void ExportAndBackground(AxChart ax, Chart chart)
    {
        ax.NewCell(enumElementType.Step);
        object text = null;
        // Saving first clears the changed flag, so bNeedSave afterwards shows that the colour
        // confirmed with OK marked the flow.
        ax.Save(ref text, enumAccessType.Text);
        Answer<Background>(b => b.Color = Color.Blue, true);
        ax.SetBackGroundProperty();
        Answer<Background>(b => b.Color = Color.Red, false);
        // Cancel must leave the background blue.
        ax.SetBackGroundProperty();
        Check(ax.bNeedSave(), "background change not marked");
        string file = Path.Combine(Path.GetTempPath(), "axchart-test.png");
        Check(ax.ExportToPicture(file), "not exported");
        // One cell at (10,10,80,40) gives a picture of 90+10 by 50+10, which is 100x60. Pixel
        // (2,2) lies outside the cell and shows the background, which is blue only if the
        // cancelled red was dropped.
        using (Bitmap b = new Bitmap(file))
            Check(b.Size == new Size(100, 60) && b.GetPixel(2, 2).ToArgb() == Color.Blue.ToArgb(), "picture is not the flow");
        Check(!ax.ExportToPicture("/no/such/folder/flow.png"), "exported to a missing folder");
    }

    static void ElementDialog(AxChart ax, Chart chart)
    {
        ax.NewCell(enumElementType.Step);
        Answer<Cell>(c => { c.Size = new Size(50, 20); c.Enabled = false; }, true);
        ax.SetElemenuProperty();
        // Cancel discards the copy, so the cell keeps what the first dialog's OK set.
        Answer<Cell>(c => c.Size = new Size(99, 99), false);
        ax.SetElemenuProperty();
        Check(chart.Cells[0].Size == new Size(50, 20) && !chart.Cells[0].Enabled, "cell not changed by OK alone");
    }
}
