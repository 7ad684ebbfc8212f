/*
 * Keeps the most recently awakened SfxManager in a static field, so any code can call
 * PlayExplosion. That call plays ExplosionClip once through this object's AudioSource.
 */
using UnityEngine;

namespace Chess
{
    ///   Plays the game's sound effects.
    public class SfxManager : MonoBehaviour
    {
        private static SfxManager instance;

        public AudioClip ExplosionClip;

        private AudioSource audioSource;

        private void Awake()
        {
            instance = this;
            audioSource = GetComponent<AudioSource>();
        }

        public static void PlayExplosion()
        {
            instance.audioSource.PlayOneShot(instance.ExplosionClip);
        }
    }
}
