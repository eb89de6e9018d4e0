/*
 * Awake has an empty body, so this component does nothing on load.
 */
using UnityEngine;
public class GameCenterInit : MonoBehaviour
{
    void Awake()
    {
    }
}
