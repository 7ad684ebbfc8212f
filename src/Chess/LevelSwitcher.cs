using UnityEngine;

namespace Chess
{
    ///   The level buttons: focuses the camera on a level.
    public class LevelSwitcher : MonoBehaviour
    {
        public static LevelSwitcher Instance;

        private void Awake()
        {
            Instance = this;
        }

        public void LevelChangeClicked(int level)
        {
            Camera.main.GetComponent<CameraManager>().SelectFocusLevel(level);
        }
    }
}
