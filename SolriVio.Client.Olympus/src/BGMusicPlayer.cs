/*
 * Single background music player that keeps one looping clip. PlayBGMusic ignores a repeat of the
 * current name, otherwise releases the previous resource and loads the new one asynchronously,
 * playing it with the stored volume once loading completes.
 */
using UnityEngine;
using SolriVio.Client.Olympus;

namespace SolriVio.Client.Olympus
{
    [RequireComponent(typeof(AudioSource))]
    [RequireComponent(typeof(AudioListener))]
    public class BGMusicPlayer : MonoBehaviour
    {
        AudioClipResource audioResource;
        private AudioSource audioSource;
        private string currentBGMusic;
        private float mVolume = 1.0f;

        private static BGMusicPlayer instance = null;
        public static BGMusicPlayer Instance{ get{ return instance;}}

        private void Awake()
        {
            // Only one instance is expected; a second Awake replaces the static reference after
            // the assertion.
            OlympusDebug.Assert(instance == null);
            instance = this;

            Transform tBGMusic = gameObject.transform.Find("BGMusic");
            // The AudioSource is taken from the "BGMusic" child, not from the component this
            // object requires.
            audioSource = tBGMusic.GetComponent<AudioSource>();
            audioSource.loop = true;
            audioSource.playOnAwake = true;
        }

        public void PlayBGMusic(string musicName)
        {
            if (currentBGMusic == musicName)
                return;
            if (audioResource != null)
            {
                // The clip is detached before release so the source no longer references the
                // released resource.
                audioSource.clip = null;
                audioResource.Release();
            }

            currentBGMusic = musicName;
            audioResource = new AudioClipResource(currentBGMusic);
            audioResource.OnComplete += () =>
            {
                audioSource.clip = audioResource.Resource;
                // Uses mVolume, so a volume set by SetBGMVolume while the clip was loading still
                // applies.
                audioSource.volume = mVolume;
                audioSource.Play();
            };
        }

        public void SetBGMVolume(float volume)
        {
            mVolume = volume;
            if (audioSource != null)
                audioSource.volume = volume;

        }
    }
}
