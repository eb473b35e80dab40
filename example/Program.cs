// The shortest host of AxChart: a form with the chart joined to the stand-in control, a few cells,
// and the control's events written to the console. In run mode a click on a cell fires Call.
using System;
using System.Windows.Forms;
using AxCHARTLib;
using CHARTLib;

static class Program
{
    [STAThread]
    static void Main()
    {
        Form form = new Form { Text = "AxChart example" };
        AxChart chart = new AxChart { Dock = DockStyle.Fill };
        form.Controls.Add(chart);
        ComHosting.Join(chart, new Chart());
        chart.SelectItemChanged += (s, e) => Console.WriteLine("SelectItemChanged " + e.cId + " " + e.nType);
        chart.Call += (s, e) => Console.WriteLine("Call " + e.cId + " " + e.nType);
        form.Shown += delegate
        {
            chart.NewCell(enumElementType.Step);
            chart.NewCell(enumElementType.Decision);
            chart.NewCell(enumElementType.Step);
            chart.Mode = enumRunningMode.Run;
        };
        Application.Run(form);
    }
}
