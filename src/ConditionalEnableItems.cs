/*
 * On Awake, applies EnableValue to the listed GameObjects and Behaviours, but only when the
 * platform mask includes PC and the device performance stored in DeviceInfos is below the
 * IfFPSUnder threshold.
 */
using MyBox;
using UnityEngine;

public static class DeviceInfos
{
    /// <summary>
    /// Starts at FPS_60 until PerformanceReader_StartScene writes the measured median when it is
    /// destroyed.
    /// </summary>
    public static DevicePerformance DevicePerformance = DevicePerformance.FPS_60;
}

/// <summary>
/// Used to enable a behaviour/go under conditions. Currently used to enable Statistics Components for instance
/// </summary>
public class ConditionalEnableItems : MonoBehaviour
{
    [EnumMask] public EnablePlatformType Platform;
    [ReadOnly] public DevicePerformance DevicePerformance;

    public DevicePerformance IfFPSUnder = DevicePerformance.AnyFPS;
    public GameObject[] GameObjectsToEnableOrDisable;
    public Behaviour[] ComponentsToEnableOrDisable;
    public bool EnableValue;

    void EnableOrDisable()
    {
        // Enum values are compared by their order, so a stored performance equal to or above the
        // threshold returns without touching any item.
        if( DevicePerformance >= IfFPSUnder) // Device not bad
        {
            return;
        }
        GameObjectsToEnableOrDisable.Foreach(g => g.SetActive(EnableValue));
        ComponentsToEnableOrDisable.Foreach(c => c.enabled = EnableValue);
    }

    private void Awake()
    {
        // Copied here so that the value in use shows in the inspector.
        DevicePerformance = DeviceInfos.DevicePerformance;
        if (Platform.HasFlag(EnablePlatformType.PC))
        {
            EnableOrDisable();
        }
    }
}
