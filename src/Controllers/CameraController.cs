/*
 * Keeps the camera on a target: each frame it eases toward the target's position and takes on the
 * target's facing at once.
 */
using UnityEngine;

namespace Controllers
{
    public class CameraController : MonoBehaviour
    {
        public Transform target;
        private PlayerController playerController;

        [SerializeField]
        private float lerpMovementFactor = 5.0f;
        [SerializeField]
        private float lerpRotationFactor = 40.0f;

        private void Start()
        {
            transform.position = target.position;
            playerController = target.GetComponentInParent<PlayerController>();
        }

        private void LateUpdate()
        {
            var forward = target.forward;

            // Runs in LateUpdate, after the target has moved this frame. Each frame it closes
            // deltaTime × 5 of the gap, for example 0.1 at 50 fps.
            transform.position = Vector3.Lerp(transform.position, target.position, Time.deltaTime * lerpMovementFactor);
            transform.rotation = Quaternion.LookRotation(forward);
        }
    }
}
