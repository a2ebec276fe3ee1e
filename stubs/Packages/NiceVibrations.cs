// Device stand-in for the NiceVibrations haptics package: logs the haptic type instead of vibrating (written for this project).
using UnityEngine;

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes
    {
        Failure, LightImpact, HeavyImpact
    }

    public static class MMVibrationManager
    {
        public static void Haptic(HapticTypes type) => Debug.Log($"Haptic: {type}");
    }
}
