/*
 * Points the radar camera straight down every LateUpdate, after the player has moved. It either
 * turns with the player's heading or stays at a fixed top-down angle. StopCamera freezes the
 * rotation and position it has at that moment.
 */
using UnityEngine;
using Controllers;

public class RadarCamera : MonoBehaviour
{
    [SerializeField] private PlayerController playerController;
    [SerializeField] private bool rotateRadar = true;

    private Quaternion rotationFix;
    private Vector3 positionFix;
    private bool radarFix = false;

    void LateUpdate()
    {
        if (radarFix)
        {
            transform.rotation = rotationFix;
            transform.position = positionFix;
        }
        else
        {
            if (rotateRadar)
            {
                // The camera looks along down, and the player's forward becomes the screen's up
                // direction, so the radar turns with the player.
                transform.rotation = Quaternion.LookRotation(Vector3.down, playerController.transform.forward);
            }
            else
            {
                transform.rotation = Quaternion.Euler(90, 0, 0);
            }
        }
    }

    public void StopCamera()
    {
        rotationFix = Quaternion.LookRotation(Vector3.down, playerController.transform.forward);
        positionFix = transform.position;
        radarFix = true;
    }
}
