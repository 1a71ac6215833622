// Stand-in for the ScitepMouseEventsCLI assembly, which wraps a native mouse-event library
// (a device that cannot be had here). It only waits the interval and reports the time that passed.
using System.Diagnostics;
using System.Threading;

namespace ScitepMouseEventsCLI
{
    public static class ScitepMouseEventsWrapper
    {
        public static string StartMeasure(int interval)
        {
            Stopwatch stopwatch = Stopwatch.StartNew();
            if (interval > 0)
            {
                Thread.Sleep(interval);
            }
            return "Measured for interval " + interval + ": " + stopwatch.ElapsedMilliseconds + " ms elapsed";
        }
    }
}
