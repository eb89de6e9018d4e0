using UnityEngine;

namespace Controllers
{
    /// <summary>
    /// Switched on at the hero's death; keeps its camera turned toward the falling body.
    /// </summary>
    public class DeathCameraController : MonoBehaviour
    {
        private void LateUpdate()
        {
            Vector3 toBody = PlayerController.instance.transform.position - transform.position;
            if (toBody.sqrMagnitude > 0.0001f)
            {
                transform.rotation = Quaternion.LookRotation(toBody);
            }
        }
    }
}
