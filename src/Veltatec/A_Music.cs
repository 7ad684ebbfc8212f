/*
 * Keeps one background music player alive across scene loads, with its on or off state stored in
 * PlayerPrefs (default on). A later duplicate passes its clip to the surviving instance,
 * restarting playback when the clip differs, and then destroys itself.
 */
using UnityEngine;

namespace Veltatec
{
    public class A_Music : MonoBehaviour
    {
        static A_Music instance;
        static bool isOn = true;
        static string strPlayerPrefs = "IsMusicOn";

        AudioSource audioSource;

        public static bool IsOnInPlayerPrefs()
        {
            return PlayerPrefs.GetInt(strPlayerPrefs, 1) == 1 ? true : false;
        }

        public static void Stop()
        {
            instance.audioSource.Stop();
        }

        void Awake()
        {
            audioSource = GetComponent<AudioSource>();

            // Only the first instance survives; the duplicate is destroyed immediately so its
            // AudioSource never plays alongside.
            if (instance)
            {
                AudioClip tempClip = audioSource.clip;

                if (instance.audioSource.clip != tempClip && tempClip)
                {
                    instance.audioSource.clip = tempClip;
                    instance.audioSource.Play();
                }

                DestroyImmediate(gameObject);
                return;
            }

            isOn = IsOnInPlayerPrefs();
            audioSource.mute = !isOn;
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public void Switch()
        {
            isOn = !isOn;
            // Saves the new state right away and restarts playback when music is switched back on.
            PlayerPrefs.SetInt(strPlayerPrefs, isOn ? 1 : 0);
            PlayerPrefs.Save();
            audioSource.mute = !isOn;

            if (isOn)
            {
                audioSource.Play();
            }
        }
    }
}
