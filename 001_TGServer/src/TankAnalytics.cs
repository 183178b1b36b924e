/*
 * Static helpers that each send one fixed Google Analytics hit through the GoogleAnalyticsV4
 * singleton. They cover in-game level and play time, result-screen buttons, rewarded ads, tank
 * purchase and unlock, and match start, length and result. Category, action and label strings are
 * fixed for each event; only the value or the tank ID changes.
 */
using TGDataCommon;
using TGServerCommon;
using UnityEngine;

public class TankAnalytics
{
    #region function
    #region EVT-06
    /// <summary>
    /// Sends the tank level as the event value under the label "AVERAGE"; the revive event below
    /// follows the same pattern with its own action.
    /// </summary>
    public static void LogEventEVT_06(int tankLevel)
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
            .SetEventCategory("01.INGAME")
            .SetEventAction("01.DEAD_LEVEL")
            .SetEventLabel("AVERAGE")
            .SetEventValue(tankLevel)
            );
    }
	#endregion

	#region EVT-07
	public static void LogEventEVT_07(int tankLevel)
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
            .SetEventCategory("01.INGAME")
            .SetEventAction("02.REVIVE_LEVEL")
            .SetEventLabel("AVERAGE")
            .SetEventValue(tankLevel)
            );
    }
    #endregion

    #region EVT-08
    /// <summary>
    /// The event value must be a whole number, so the time is rounded. Mathf.RoundToInt sends 12.4
    /// as 12, and a tie such as 12.5 goes to the even 12.
    /// </summary>
    public static void LogEventEVT_08(float gametime)
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
            .SetEventCategory("01.INGAME")
            .SetEventAction("03.PLAY_TIME")
            .SetEventLabel("COUNT")
            .SetEventValue(Mathf.RoundToInt(gametime))
     );
    }
    #endregion

    #region EVT-09
    /// <summary>
    /// The result-screen events carry no value; each one counts a single button press.
    /// </summary>
    public static void LogEventEVT_09()
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
            .SetEventCategory("02.RESULT")
            .SetEventAction("01.BTN_SHARE")
            .SetEventLabel("COUNT")
     );
    }
    #endregion

    #region EVT-10
    public static void LogEventEVT_10()
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
            .SetEventCategory("02.RESULT")
            .SetEventAction("02.BTN_MAIN")
            .SetEventLabel("COUNT")
     );
    }
    #endregion

    #region EVT-11
    public static void LogEventEVT_11()
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
            .SetEventCategory("02.RESULT")
            .SetEventAction("03.BTN_RETRY")
            .SetEventLabel("COUNT")
     );
    }
    #endregion


    public static void LogEventLevelUpRewardAD()
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
            .SetEventCategory("RewardAD")
            .SetEventAction("success")
            .SetEventLabel("LevelUP")
     );
    }

    /// <summary>
    /// The level goes out as the event value. Category and action are shared with
    /// LogEventLevelUpRewardAD, and only the label tells the two apart.
    /// </summary>
    public static void LogEventResurrectionAD(long level)
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
            .SetEventCategory("RewardAD")
            .SetEventAction("success")
            .SetEventLabel("Resurrection Level")
            .SetEventValue(level));
    }

    public static void LogEventBuyTank(string tankID)
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
        .SetEventCategory("Tank")
        .SetEventAction("Buy")
        .SetEventLabel(tankID));
    }

    public static void LogEventUnlockTank(string tankID)
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
            .SetEventCategory("Tank")
            .SetEventAction("Unlock")
            .SetEventLabel(tankID));
    }

    /// <summary>
    /// One event per match start; the action splits online from offline play, and the tank ID is
    /// the label.
    /// </summary>
    public static void LogEventPlay(string tankID, bool isOffline)
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
            .SetEventCategory("GamePlay")
            .SetEventAction(isOffline ? "Offline" : "Online")
            .SetEventLabel(tankID));
    }

    /// <summary>
    /// Sent as a timing hit rather than an event, with time as the interval and "Offline" or
    /// "Online" as the timing name.
    /// </summary>
    public static void LogEventPlayTime(string tankID, long time, bool isOffline)
    {
        GoogleAnalyticsV4.getInstance().LogTiming(new TimingHitBuilder()
            .SetTimingCategory("GamePlay")
            .SetTimingInterval(time)
            .SetTimingName(isOffline ? "Offline" : "Online")
            .SetTimingLabel(tankID)
            );
    }

    /// <summary>
    /// Sends kill count and level as two separate events with the same tank label, then passes the
    /// level as text to APIManager.EventUpdate.
    /// </summary>
    public static void LogEventGameResult(string tankID, long killcount, long level, bool isOffline)
    {
        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
             .SetEventCategory("GamePlay")
             .SetEventAction("Result Kill")
             .SetEventLabel(tankID)
             .SetEventValue(killcount));

        GoogleAnalyticsV4.getInstance().LogEvent(new EventHitBuilder()
            .SetEventCategory("GamePlay")
            .SetEventAction("Result Level")
            .SetEventLabel(tankID)
            .SetEventValue(level));


        APIManager.EventUpdate("GAMEPLAY", "LEVEL2", level.ToString());
    }
    #endregion
}
