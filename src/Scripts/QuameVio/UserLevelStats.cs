/*
 * Per-level statistics kept in static fields, so other code can add to them without a reference to
 * this component. BeginTracking zeroes the counters and turns tracking on. FinishTracking stores
 * the outcome and sends every counter in one custom "levelComplete" analytics event. After that,
 * it either raises the saved attempt count (any outcome other than WON) or checks for passed
 * friends (a win). The MonoBehaviour part only closes an open session with a CLOSED outcome when
 * the application quits.
 */
using System.Collections.Generic;
using QuameVio.Lannodex;
using UnityEngine;

public class UserLevelStats : MonoBehaviour
{
    static bool isTracking = false;

    public static int bubblesRemaining = 0;
    public static int bubblesUsed = 0;

    public static float currencySpentHard = 0.0f;
    public static int currencySpentSoft = 0;
    public static int secondChancesPurchased = 0;

    public static LevelOutcome levelOutcome = 0;

    public static int retryAmount = 0;
    public static int superFillAmount = 0;
    public static int superUsedAmount = 0;

    public static bool boostersUsed_aimline = false;
    public static bool boostersUsed_extraSwap = false;
    public static bool boostersUsed_extraBubbles = false;
    public static int boostersUsed_superfill = 0;
    public static int boostersUsed_rainbowBubble = 0;

    public static bool boostersPurchased_aimline = false;
    public static bool boostersPurchased_extraSwap = false;
    public static bool boostersPurchased_extraBubbles = false;
    public static int boostersPurchased_superfill = 0;
    public static int boostersPurchased_rainbowBubble = 0;

    /// <summary>
    /// levelOutcome is not reset here; FinishTracking overwrites it.
    /// </summary>
    public static void BeginTracking()
    {
        isTracking = true;

        bubblesRemaining = 0;
        bubblesUsed = 0;
        currencySpentHard = 0.0f;
        currencySpentSoft = 0;
        secondChancesPurchased = 0;
        superFillAmount = 0;
        superUsedAmount = 0;

        boostersUsed_aimline = false;
        boostersUsed_extraSwap = false;
        boostersUsed_extraBubbles = false;
        boostersUsed_superfill = 0;
        boostersUsed_rainbowBubble = 0;

        boostersPurchased_aimline = false;
        boostersPurchased_extraSwap = false;
        boostersPurchased_extraBubbles = false;
        boostersPurchased_superfill = 0;
        boostersPurchased_rainbowBubble = 0;
    }

    public static void FinishTracking(LevelOutcome outcome, bool retried = false)
    {
        levelOutcome = outcome;
        isTracking = false;

        // The attempt count lives in PlayerPrefs across sessions. It is read before being raised,
        // so the event reports the count before this attempt: a third try after two losses sends
        // 2.
        int retryAmount = PlayerPrefs.GetInt("currentLevelAttempts", 0);

        // currencySpentHard is sent as whole hundredths. For example, 4.99 times 100 gives about
        // 498.99998, which Convert.ToInt32 rounds to 499.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "bubblesRemaining", bubblesRemaining },
            { "bubblesUsed", bubblesUsed },
            {"currencySpentHard", System.Convert.ToInt32(currencySpentHard * 100f) },
            { "currencySpentSoft", currencySpentSoft },
            { "secondChancesPurchased",secondChancesPurchased },
            { "levelOutcome", levelOutcome },
            { "levelRetried", retried},
            { "retryAmount", retryAmount},
            { "superFillAmount", superFillAmount},
            { "superUsedAmount", superUsedAmount},

            { "boostersUsed_aimline", boostersUsed_aimline },
            { "boostersUsed_superfill", boostersUsed_superfill },
            { "boostersUsed_rainbowBubble", boostersUsed_rainbowBubble },
            { "boostersUsed_extraSwap", boostersUsed_extraSwap },
            { "boostersUsed_extraBubbles", boostersUsed_extraBubbles },

            { "boostersPurchased_aimline", boostersPurchased_aimline },
            { "boostersPurchased_superfill", boostersPurchased_superfill },
            { "boostersPurchased_rainbowBubble",boostersPurchased_rainbowBubble },
            { "boostersPurchased_extraSwap", boostersPurchased_extraSwap },
            { "boostersPurchased_extraBubbles", boostersPurchased_extraBubbles },

            {"levelDataGroup", GameConstants.GetString("LEVEL_DATA_GROUP")},
        };
        Sony.Analytics.DDNA_Custom_Event("levelComplete", parameters);

        // Retry?
        if (levelOutcome != LevelOutcome.WON)
        {
            retryAmount++;
            PlayerPrefs.SetInt("currentLevelAttempts", retryAmount);
        }
        else
        {
            // Only a win reaches the friend check, and TransactionalManager.instance must exist at
            // that point.
            TransactionalManager.instance.CheckIfPassedFriends();
        }
    }

    void OnApplicationQuit()
    {
        // Quitting mid-level still sends the event with outcome CLOSED, and because that is not
        // WON it also raises the attempt count.
        if (isTracking == true)
        {
            FinishTracking(LevelOutcome.CLOSED);
        }
    }
}
