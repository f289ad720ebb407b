// Stand-in for Unity Analytics (UnityEngine.Analytics): nothing is sent; each event is logged as one line.
using System;

namespace UnityEngine.Analytics
{
    public enum AcquisitionType { Soft, Premium }

    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, InvalidData }

    /// <summary>The standard events the game reports. Each writes "Analytics: Name args" to the log.</summary>
    public static class AnalyticsEvent
    {
        public static bool debugMode;

        static AnalyticsResult Send(string line)
        {
            Debug.Log("Analytics: " + line);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult GameStart() { return Send("GameStart"); }

        public static AnalyticsResult LevelStart(string levelName) { return Send("LevelStart " + levelName); }

        public static AnalyticsResult LevelComplete(string levelName) { return Send("LevelComplete " + levelName); }

        public static AnalyticsResult AdStart(bool rewarded) { return Send("AdStart rewarded=" + rewarded); }

        public static AnalyticsResult AdComplete(bool rewarded) { return Send("AdComplete rewarded=" + rewarded); }

        public static AnalyticsResult ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount, string itemId, string itemType)
        {
            return Send("ItemAcquired " + currencyType + " " + transactionContext + " "
                + amount.ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + itemId + " " + itemType);
        }
    }
}
