/*
 * Each Profiler adds itself to the static AllProfilers list. Each Start and Stop pair adds the
 * elapsed seconds, and Print writes the total as a percentage of totalTime and then resets it.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Motoblast
{
    class Profiler
    {
        public static List<Profiler> AllProfilers = new List<Profiler>();

        string name;
        double elapsedTime = 0;

        Stopwatch stopwatch;

        public Profiler(string name)
        {
            this.name = name;
            AllProfilers.Add(this);
        }
        public void Start()
        {
            stopwatch = Stopwatch.StartNew();
        }
        public void Stop()
        {
            elapsedTime += stopwatch.Elapsed.TotalSeconds;
        }
        public void Print(double totalTime)
        {
            // For example, 0.004 seconds over a total of 0.016 prints 25.00%.
            Debug.WriteLine(string.Format("{0}: {1:F2}%", name, elapsedTime * 100 / totalTime));
            elapsedTime = 0;
        }
    }
}
