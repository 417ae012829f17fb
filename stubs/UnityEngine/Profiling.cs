// Stand-in for Unity's UnityEngine.Profiling: the allocated-memory figure comes from the .NET
// garbage collector.
namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static long GetTotalAllocatedMemory() => System.GC.GetTotalMemory(false);
    }
}
