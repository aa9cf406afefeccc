/*
 * Asset holding a curve from player count to time scale and a validation flag.
 */
using UnityEngine;

public class TimeScaleByPlayerCountConfigs : ScriptableObject
{
    public AnimationCurve TimescaleByPlayerCount;
    public bool EnableValidation;
}
