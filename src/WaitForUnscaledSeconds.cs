using UnityEngine;

/// <summary>
/// Waits the given seconds of unscaled time. Reusable: each time it is yielded again after it finished,
/// its timer starts again.
/// </summary>
public class WaitForUnscaledSeconds : CustomYieldInstruction
{
    private readonly float _seconds;
    private float _endTime = -1f;

    public WaitForUnscaledSeconds(float seconds)
    {
        _seconds = seconds;
    }

    public override bool keepWaiting
    {
        get
        {
            // The timer starts at the first poll, not at construction, so the time spent before
            // the yield is not counted.
            if (_endTime < 0f)
            {
                _endTime = Time.unscaledTime + _seconds;
            }
            if (Time.unscaledTime < _endTime)
            {
                return true;
            }
            // Cleared when finished so that the next yield of the same object waits the full time
            // again.
            _endTime = -1f;
            return false;
        }
    }

    public override void Reset()
    {
        _endTime = -1f;
    }
}
