/// <summary>
/// Frame-rate tiers whose values rise with the tier, so tiers compare numerically; AnyFPS, at 9999,
/// is above all others.
/// </summary>
public enum DevicePerformance
{
    FPS_0,
    FPS_10 = 10,
    FPS_20 = 20,
    FPS_30 = 30,
    FPS_40 = 40,
    FPS_50 = 50,
    FPS_60 = 60,
    FPS_90 = 90,
    FPS_100 = 100,
    FPS_120 = 120,
    FPS_144 = 140,
    FPS_250 = 250,
    AnyFPS = 9999
}
