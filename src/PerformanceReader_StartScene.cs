/*
 * Records the frame rate each frame, rounded with MathsHelpers.Round, and when the component is
 * destroyed stores the median of the samples in DeviceInfos.DevicePerformance by casting it to the
 * enum.
 */
using System.Collections.Generic;
using UnityEngine;

public class PerformanceReader_StartScene : MonoBehaviour
{
    private const int ReadFrameCount = 625000;

#pragma warning disable 649
    private List<int> _fps = new List<int>(ReadFrameCount);
#pragma warning restore 649

    private void Update()
    {
        float fps = 1.0f / Time.deltaTime;
        // Frames below 10 fps are skipped, so that long stalls don't drag the median down.
        if (fps < 10) return; // To prevent break;
        _fps.Add(MathsHelpers.Round((int)fps, 10));
        // Sampling stops once the list holds more than ReadFrameCount values.
        if (_fps.Count > ReadFrameCount)
        {
            enabled = false;
        }
    }

    private void OnDestroy()
    {
        DeviceInfos.DevicePerformance = (DevicePerformance)StatisticsHelpers.Median(_fps);
    }
}
