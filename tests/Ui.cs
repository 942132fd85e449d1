using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Ui
{
    /// <summary>
    /// Runs the message loop until done() holds or the time is up; returns done().
    /// </summary>
    public static bool PumpUntil(Func<bool> done, int milliseconds)
    {
        var watch = Stopwatch.StartNew();
        while (!done() && watch.ElapsedMilliseconds < milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
        return done();
    }

    /// <summary>
    /// Answers the next dialog of type T (and of the class named, if one is), once it shows.
    /// </summary>
    public static void Answer<T>(Action<T> answer, string className = null) where T : Form
    {
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (className == null || f.GetType().Name == className));
            if (dialog == null)
                return;
            timer.Dispose();
            answer(dialog);
        };
        timer.Start();
    }
}
