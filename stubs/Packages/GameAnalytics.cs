// Analytics stand-in for the GameAnalytics SDK: logs instead of sending anything (written for this project).
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static void Initialize() => Debug.Log("GameAnalytics initialized");
    }
}
