/*
 * On spawn, plays soundName at this object, passing soundRange to the audio manager, and schedules
 * its own destruction after destroyDelay seconds.
 */
using UnityEngine;
using Managers;

public class Explode : MonoBehaviour
{
    [SerializeField]
    private string soundName = "Explosion";
    [SerializeField]
    private float soundRange = 100f;
    [SerializeField]
    private float destroyDelay = 1f;
    
    private void Start()
    {
        Destroy(gameObject, destroyDelay);
        AudioManager.PlaySound(soundName, transform.gameObject, 0.0f, 1f, 20f, soundRange);
    }
    
}
