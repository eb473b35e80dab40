/*
 * Stand-in for the COM hosting that Mono's AxHost lacks. It hands AxHost the stand-in control as its
 * COM instance, so that creating the handle runs AxChart's own AttachInterfaces, then runs AxChart's
 * CreateSink and advises the control with the multicaster it made, and undoes both when the form closes.
 */
namespace CHARTLib
{
    using System.Reflection;
    using System.Windows.Forms;
    using AxCHARTLib;

    public static class ComHosting
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// Call once the AxChart is on its form and before the form is shown.
        /// </summary>
        public static void Join(AxChart ax, Chart chart)
        {
            FieldInfo instance = typeof(AxHost).GetField("instance", Hidden);
            instance.SetValue(ax, chart);
            typeof(AxHost).GetField("runningOnWindows", Hidden).SetValue(null, true);
            Form form = ax.FindForm();
            form.Shown += delegate
            {
                Run(ax, "CreateSink");
                chart.Sink = (_DChartEvents)typeof(AxChart).GetField("eventMulticaster", Hidden).GetValue(ax);
                chart.Dock = DockStyle.Fill;
                ax.Controls.Add(chart);
            };
            form.FormClosed += delegate
            {
                Run(ax, "DetachSink");
                chart.Sink = null;
                instance.SetValue(ax, null);
            };
        }

        static void Run(AxChart ax, string method)
        {
            typeof(AxChart).GetMethod(method, Hidden).Invoke(ax, null);
        }
    }
}
