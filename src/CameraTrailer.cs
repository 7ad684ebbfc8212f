/*
 * Moves the object straight down, ramping its speed toward a target after the first Space press
 * and braking to a stop after a later one.
 */
using UnityEngine;

public class CameraTrailer : MonoBehaviour
{
    float currentMovementSpeed;
    bool isMoving;
    bool isSlowingDown;

    public float trailerTargetMovementSpeed = 1;
    public float acceleration = 5;

    void Start()
    {
        
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Nothing clears the braking flag, so once set the object slows to zero and cannot
            // restart.
            if (isMoving == false)
                isMoving = true;
            else
                isSlowingDown = true;
        }

        if (isMoving)
        {
            // Unscaled time ignores time scaling, so the glide keeps its speed at any timeScale,
            // 0 included.
            if (isSlowingDown)
                currentMovementSpeed = currentMovementSpeed - (acceleration * Time.unscaledDeltaTime);
            else if (currentMovementSpeed < trailerTargetMovementSpeed)
                currentMovementSpeed = currentMovementSpeed + (acceleration * Time.unscaledDeltaTime);
            // Each frame at 60 fps with acceleration 5 adds about 0.083, so overshooting the
            // target is trimmed back, and braking stops at 0.
            currentMovementSpeed = Mathf.Clamp(currentMovementSpeed, 0, trailerTargetMovementSpeed);

            if (currentMovementSpeed != 0)
                this.transform.position = this.transform.position + new Vector3(0, -currentMovementSpeed, 0) * Time.unscaledDeltaTime;
        }
    }
}
