/*
 * Shows an on or off sprite for music, read from PlayerPrefs at Start. Switch toggles the shared
 * A_Music player and then reads the saved state back to update the sprite.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Veltatec
{
    public class A_MusicButton : MonoBehaviour
    {
        public Sprite spriteOn;
        public Sprite spriteOff;

        Image image;
        A_Music music;

        void Start()
        {
            image = GetComponent<Image>();
            music = FindObjectOfType<A_Music>();

            if (!A_Music.IsOnInPlayerPrefs())
            {
                image.sprite = spriteOff;
            }
            else
            {
                image.sprite = spriteOn;
            }
        }

        public void Switch()
        {
            music.Switch();

            bool isOn = A_Music.IsOnInPlayerPrefs();
            image.sprite = isOn ? spriteOn : spriteOff;
        }
    }
}
