/*
 * Exposes an InControl input device, which is marked as possibly null.
 */
using InControl;
using JetBrains.Annotations;

public interface IDeviceHolder
{
    [CanBeNull]
    InputDevice Device { get; }
}
