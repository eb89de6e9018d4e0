/*
 * Toggles a GameObject's active state every delay seconds while this component is enabled.
 * Disabling stops the loop and leaves the object in whichever state it was last set to.
 */
using System.Collections;
using UnityEngine;

public class BlinkImage : MonoBehaviour
{
    [SerializeField]
    private GameObject go;
    [SerializeField]
    private float delay = 1f;
    
    void OnEnable()
    {
        StartCoroutine(BlinkCoroutine());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator BlinkCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(delay);
            go.SetActive(!go.activeInHierarchy);
        }
    }
}
