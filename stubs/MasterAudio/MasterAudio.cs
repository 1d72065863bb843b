// Stand-in for Master Audio (DarkTonic.MasterAudio): the static sound and playlist calls, printed instead of played.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>Audio output is a device: each request is printed as a stand-in line, nothing is played.</summary>
    public static class MasterAudio
    {
        /// <summary>True silences sound effects (the sound toggle).</summary>
        public static bool MixerMuted;

        /// <summary>True silences the music playlists (the music toggle).</summary>
        public static bool PlaylistsMuted;

        public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f,
            string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            if (!MixerMuted)
            {
                EngineHost.Print("sound " + sType);
            }
        }

        public static void StopAllOfSound(string sType)
        {
        }

        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime)
        {
            if (!PlaylistsMuted)
            {
                EngineHost.Print("music fade " + targetVolume.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }

        public static void ChangePlaylistByName(string playlistName, bool playFirstClip = true)
        {
            if (!PlaylistsMuted)
            {
                EngineHost.Print("music playlist " + playlistName);
            }
        }
    }
}
