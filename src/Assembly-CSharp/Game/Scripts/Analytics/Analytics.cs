/*
 * Reports game events to Unity Analytics, logging each one to the console first. A researched
 * design sends a custom event with the design title and total playtime. Tutorials are tracked by
 * enum id with a per-tutorial step counter: IsStartingTutorial resets the counter to zero, and
 * TutorialStep reports the counter and then advances it, so a tutorial must be started before its
 * steps are sent.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public static class Analytics {
    
	/// <summary>
	/// Send this event when a player researches a design
	/// </summary>
	/// <param name="design">The title of the design</param>
	public static void DesignResearched(string design)
	{
        UnityEngine.Debug.Log("[Analytics] Design Researched: " + design);
        AnalyticsEvent.Custom("design_researched", new Dictionary<string, object>()
        {
            { "design_id", design },
            { "total_playtime", Lorlara.GameManager.Instance.TotalTimePlayed },
        });
    }

    private static string allSentKeys;

    # region Analytics Events
    public enum EventId
    {
        StartingTutorial,
        FineSheepTutorial,
    };

    /// <summary>
    /// Next step index to report for each tutorial; an entry is created on first start and is never
    /// removed.
    /// </summary>
    private static Dictionary<EventId, int> tutSteps = new Dictionary<EventId, int>();

    public static void IsStartingTutorial(EventId tutId, bool starting)
    {
        // Starting sets the counter to zero, even on a replay, so a repeated tutorial reports its
        // steps from 0 again; ending sends the completion and leaves the counter as it is.
        if(starting)
        {
            if (!tutSteps.ContainsKey(tutId))
            {
                tutSteps.Add(tutId, 0);
            }
            else
            {
                tutSteps[tutId] = 0;
            }

            UnityEngine.Debug.Log("STARTING TUT " + tutId);
            AnalyticsEvent.TutorialStart(tutId.ToString());
        }
        else
        {
            UnityEngine.Debug.Log("ENDING TUT " + tutId);
            AnalyticsEvent.TutorialComplete(tutId.ToString());
        }
    }

    public static void TutorialStep(EventId tutId)
    {
        // Steps for a tutorial that was never started are logged as an error and are not sent.
        if (!tutSteps.ContainsKey(tutId))
        {
            UnityEngine.Debug.LogError("Tutorial ID " + tutId + " not found, could not send Analytics");
            return;
        }

        UnityEngine.Debug.Log("SEND TUT ID " + tutId + " STEP " + tutSteps[tutId]);
        // Sends the current index and then increments it, so three calls after a start send steps
        // 0, 1 and 2.
        AnalyticsEvent.TutorialStep(tutSteps[tutId], tutId.ToString());
        tutSteps[tutId] += 1;
    }

    #endregion
}
