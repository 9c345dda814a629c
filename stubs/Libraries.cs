// Stand-ins for outside libraries that can't be had here: Sirenix.OdinInspector (inspector
// attributes, no behaviour), DarkTonic.MasterAudio (plays nothing; keeps the muted and paused state
// it is told and logs what it is asked to play or mute), TMPro's text and input validator base, and
// BeautifyEffect (a behaviour with bloom).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small, Medium, Large }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class OdinAttribute : Attribute { }
    /// <summary>
    /// Constructor arguments are dropped here, while in Odin they set the button's label and size.
    /// </summary>
    public sealed class ButtonAttribute : OdinAttribute
    {
        public int ButtonHeight;
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonSizes size) { }
        public ButtonAttribute(string name, ButtonSizes size = ButtonSizes.Small) { }
    }
    public sealed class TabGroupAttribute : OdinAttribute { public TabGroupAttribute(string tab) { } public TabGroupAttribute(string group, string tab) { } }
    public sealed class FoldoutGroupAttribute : OdinAttribute { public FoldoutGroupAttribute(string group) { } }
    public sealed class HorizontalGroupAttribute : OdinAttribute { public HorizontalGroupAttribute(string group) { } }
    public sealed class BoxGroupAttribute : OdinAttribute { public BoxGroupAttribute(string group) { } }
    public sealed class PropertyOrderAttribute : OdinAttribute { public PropertyOrderAttribute(int order) { } }
    public sealed class ShowIfAttribute : OdinAttribute { public object Value; public ShowIfAttribute(string member) { } }
    public sealed class HideIfAttribute : OdinAttribute { public object Value; public HideIfAttribute(string member) { } }
}

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        static MasterAudio instance;
        internal static readonly HashSet<string> muted = new HashSet<string>();
        internal static bool PlaylistsMuted, PlaylistsPaused;
        public static MasterAudio Instance => instance;
        void Awake() { instance = this; }
        static void Play(string sound) => Debug.Log("Sound: " + sound);
        /// <summary>
        /// The volume is ignored and nothing sounds, unlike MasterAudio, which plays the named
        /// sound group at that volume.
        /// </summary>
        public static void PlaySoundAndForget(string sType, float volumePercentage = 1f) => Play(sType);
        public static void PlaySound(string sType) => Play(sType);
        public static void MuteAllPlaylists() { PlaylistsMuted = true; Debug.Log("Muted: playlists"); }
        public static void UnmuteAllPlaylists() => PlaylistsMuted = false;
        public static void PauseAllPlaylists() => PlaylistsPaused = true;
        public static void UnpauseAllPlaylists() => PlaylistsPaused = false;
        public static void MuteBus(string busName) { muted.Add(busName); Debug.Log("Muted: bus " + busName); }
        public static void UnmuteBus(string busName, bool stopPlaylistIfNotMuted) => muted.Remove(busName);
    }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float fontSize { get; set; } = 36f;
    }

    public abstract class TMP_InputValidator
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}

namespace BeautifyEffect
{
    public class Beautify : MonoBehaviour
    {
        public bool bloom = true;
    }
}
