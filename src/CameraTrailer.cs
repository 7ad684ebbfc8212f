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
            if (isMoving == false)
                isMoving = true;
            else
                isSlowingDown = true;
        }

        if (isMoving)
        {
            // Dividing by timeScale undoes time scaling: at timeScale 0.5, a scaled 0.01 s frame
            // counts as 0.02 s.
            if (isSlowingDown)
                currentMovementSpeed = currentMovementSpeed - (acceleration * Time.deltaTime / Time.timeScale);
            else if (currentMovementSpeed < trailerTargetMovementSpeed)
                currentMovementSpeed = currentMovementSpeed + (acceleration * Time.deltaTime / Time.timeScale);
            // Stops the slowdown at zero and caps any overshoot past the target speed.
            currentMovementSpeed = Mathf.Clamp(currentMovementSpeed, 0, trailerTargetMovementSpeed);

            if (currentMovementSpeed != 0)
                this.transform.position = this.transform.position + new Vector3(0, -currentMovementSpeed, 0) * Time.deltaTime / Time.timeScale;
        }
    }
}
