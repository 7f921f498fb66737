using System;
using System.Diagnostics;
using System.Threading;

static class Wait
{
    // Polls until the condition holds; false after the timeout
    public static bool Until(Func<bool> condition, int timeoutMs = 10000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // The condition is checked before any sleep, so one that already holds returns at once;
        // the default limit is ten seconds.
        while (!condition())
        {
            if (watch.ElapsedMilliseconds > timeoutMs) return false;
            Thread.Sleep(10);
        }
        return true;
    }
}
