using UnityEngine;

namespace Chess
{
    ///   Keeps the camera orbiting its target at a fixed distance.
    public class MouseOrbiter : MonoBehaviour
    {
        public Transform Target;
        public bool EnableOrbit;
        public float Distance = 120f;
        public float XSpeed = 120f;
        public float YSpeed = 120f;

        //   Yaw and pitch of the orbit in degrees
        private float x;
        private float y = 35f;

        private float shakeTime;
        private float shakeMagnitude;

        private void LateUpdate()
        {
            // The mouse turns the orbit only while EnableOrbit is set.
            if (EnableOrbit)
            {
                x += Input.GetAxis("Mouse X") * XSpeed * Time.deltaTime;
                y -= Input.GetAxis("Mouse Y") * YSpeed * Time.deltaTime;
            }

            Quaternion rotation = Quaternion.Euler(y, x, 0);
            Vector3 position = Target.position + rotation * new Vector3(0, 0, -Distance);

            if (shakeTime > 0)
            {
                shakeTime -= Time.deltaTime;
                position = position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * shakeMagnitude;
            }

            transform.rotation = rotation;
            transform.position = position;
        }

        //   Sets the orbit's yaw, 0 behind White and 180 behind Black.
        public void SyncOrbitX(float angle)
        {
            x = angle;
        }

        //   Offsets the camera randomly by up to magnitude for duration seconds.
        public void ShakeCamera(float duration, float magnitude)
        {
            shakeTime = duration;
            shakeMagnitude = magnitude;
        }
    }
}
