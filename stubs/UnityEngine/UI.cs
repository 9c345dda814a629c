// Stand-in for the engine's UI components (UnityEngine.UI Image, Text, Slider, Button) and the
// outside Analytics and Audio parts: they hold their values, draw, send and play nothing.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Slider : MonoBehaviour
    {
        public float value { get; set; }
    }

    public class Button : MonoBehaviour { }
}

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        static void Send(string what) => Debug.Log("Analytics: " + what);
        public static void LevelStart(string levelName) => Send("LevelStart " + levelName);
        public static void LevelComplete(string levelName) => Send("LevelComplete " + levelName);
        public static void LevelQuit(string levelName, IDictionary<string, object> eventData) => Send("LevelQuit " + levelName);
        public static void Custom(string customEventName, IDictionary<string, object> eventData) => Send(customEventName);
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach) { }
    }
}
