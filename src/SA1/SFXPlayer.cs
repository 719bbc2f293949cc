using UnityEngine;

namespace SA1
{
    /// <summary>
    /// Plays sound effects through an audio source of its own, made on first use in the current
    /// scene. Nothing plays while the SFX setting is off, or for a missing clip.
    /// </summary>
    public static class SFXPlayer
    {
        static AudioSource source;

        public static void Play(AudioClip clip)
        {
            Play(clip, 1f);
        }

        public static void Play(AudioClip clip, float volume)
        {
            if (clip == null) {
                return;
            }
            if (GameState.instance != null && !GameState.instance.gameData.SFX) {
                return;
            }
            if (source == null) {
                source = new GameObject("SFXPlayer").AddComponent<AudioSource>();
            }
            source.PlayOneShot(clip, volume);
        }

        /// <summary>
        /// The audio source belonged to the scene that was unloaded; the next effect makes a new one.
        /// </summary>
        public static void SceneChanged()
        {
            source = null;
        }
    }
}
