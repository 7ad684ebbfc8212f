/*
 * Frames one of several stacked chess boards with a mouse-orbit camera and highlights it.
 * SelectFocusLevel retargets the orbiter and gives the focused board the first glass and wood
 * materials and every other board the second ones. Keys 1 to 3 pick levels 0 to 2, orbiting is
 * enabled only while the left button is held and RotationEnabled is set, and the AI reads the
 * focused level through GetCurrentLevel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Chess
{
    public class CameraManager : MonoBehaviour
    {
        public Transform[] Boards;
        public Material[] Woods;
        public Material[] Glasses;
        public Renderer[] BoardRenderers;
        public bool RotationEnabled;
        public Toggle AutoSwitchToggle;

        private MouseOrbiter mMouseOrbiter;

        private int mCurrentLevel = 0;

        private void Awake()
        {
            mMouseOrbiter = GetComponent<MouseOrbiter>();
            SelectFocusLevel(0);
        }

        private void Update()
        {
            if (Input.GetMouseButton(0) && RotationEnabled)
            {
                mMouseOrbiter.EnableOrbit = true;
            }
            else
            {
                mMouseOrbiter.EnableOrbit = false;
            }

            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                SelectFocusLevel(0);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                SelectFocusLevel(1);
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                SelectFocusLevel(2);
            }
        }

        public void SelectFocusLevel(int level)
        {
            // The level is recorded even when out of range, while the retarget and material swap
            // happen only for a valid index. BoardRenderers must line up with Boards, and each
            // renderer needs at least two material slots.
            mCurrentLevel = level;

            if (level < Boards.Length && level >= 0)
            {
                mMouseOrbiter.Target = Boards[level];

                // Set the focus relationship
                for (int i = 0; i < Boards.Length; i++)
                {
                    if (i == level)
                    {
                        // Renderer.materials returns per-renderer material instances, so copying
                        // properties into them restyles only this board.
                        BoardRenderers[i].materials[0].CopyPropertiesFromMaterial(Glasses[0]);
                        BoardRenderers[i].materials[1].CopyPropertiesFromMaterial(Woods[0]);
                    }
                    else
                    {
                        BoardRenderers[i].materials[0].CopyPropertiesFromMaterial(Glasses[1]);
                        BoardRenderers[i].materials[1].CopyPropertiesFromMaterial(Woods[1]);
                    }
                }
            }
        }
                
        // Switches player view between white vs black
        public void SwitchPlayerView(PieceColor pc)
        {
            // If auto switch toggle wasn't clicked on ui, don't do this
            if (!AutoSwitchToggle.isOn)
                return;

            if (pc == PieceColor.White)
            {
                // White views from orbit angle 0 and black from 180, the opposite side of the
                // board.
                mMouseOrbiter.SyncOrbitX(0.0f);
            }
            else
            {
                mMouseOrbiter.SyncOrbitX(180.0f);
            }
        }

        // Returns the currently focused level
        public int GetCurrentLevel()
        {
            return mCurrentLevel;
        }
    }
}
