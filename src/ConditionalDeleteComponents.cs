using MyBox;
using UnityEngine;

/// <summary>
/// Used to delete a behaviour under conditions. Currently used to delete Statistics Components for instance
/// </summary>
public class ConditionalDeleteComponents : MonoBehaviour
{
    [EnumMask] public EnablePlatformType PlatformKeepingComps;
    public Behaviour[] ComponentsToDelete;

    private void Delete()
    {
        ComponentsToDelete.Foreach(c => Destroy(c));
    }

    private void Awake()
    {
        // Only the PC flag is checked: without it the components are destroyed on every platform.
        if (!PlatformKeepingComps.HasFlag(EnablePlatformType.PC))
        {
            Delete();
        }
    }
}
