using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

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
}
