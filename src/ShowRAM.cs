/*
 * Each frame, writes the profiler's total allocated memory to a UI text as whole megabytes,
 * truncated by integer division.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Profiling;

public class ShowRAM : MonoBehaviour
{
    public Text text;
    void Update()
    {
        text.text = (Profiler.GetTotalAllocatedMemory()/(1024*1024)).ToString();
    }
}
