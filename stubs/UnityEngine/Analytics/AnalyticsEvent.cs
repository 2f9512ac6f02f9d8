// Stands in for Unity Analytics' AnalyticsEvent: prints each event.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        /// <summary>
        /// Only logs the event; Unity Analytics sends it and returns an AnalyticsResult.
        /// </summary>
        public static void Custom(string customEventName, IDictionary<string, object> eventData)
        {
            string line = customEventName + " {" + string.Join(",", eventData.Select(p => p.Key + "=" + p.Value)) + "}";
            Engine.Log("Analytics: " + line);
        }

        public static void TutorialStart(string tutorialId)
        {
            Custom("tutorial_start", new Dictionary<string, object> { { "tutorial_id", tutorialId } });
        }

        public static void TutorialStep(int stepIndex, string tutorialId)
        {
            Custom("tutorial_step", new Dictionary<string, object> { { "step_index", stepIndex }, { "tutorial_id", tutorialId } });
        }

        public static void TutorialComplete(string tutorialId)
        {
            Custom("tutorial_complete", new Dictionary<string, object> { { "tutorial_id", tutorialId } });
        }
    }
}
