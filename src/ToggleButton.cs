/*
 * Stops both kinds of machine-gun fire on the player when this object is disabled.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour
{
    private void OnDisable()
    {
        Controllers.PlayerController.instance.ShootMachinegun(false);
        Controllers.PlayerController.instance.ShootMachinegunHelicopter(false);
    }
}
