using UnityEngine;

namespace SolriVio.Client.Olympus
{
    /// <summary>
    /// Plays sound effects on one shared AudioSource, created on first use.
    /// SoundVolume (0 to 1, from the settings) scales every clip's own volume.
    /// </summary>
    public static class AudioPlayer
    {
        private static AudioSource source;

        public static float SoundVolume { get; set; } = 1f;

        public static void PlaySound(AudioClip clip)
        {
            PlaySound(clip, 1f);
        }

        public static void PlaySound(AudioClip clip, float volume)
        {
            if (clip == null)
                return;
            if (source == null)
            {
                var go = new GameObject("AudioPlayer");
                source = go.AddComponent<AudioSource>();
                source.playOnAwake = false;
            }
            source.clip = clip;
            source.volume = volume * SoundVolume;
            source.Play();
        }

        public static void StopSound()
        {
            if (source != null)
                source.Stop();
        }
    }
}
