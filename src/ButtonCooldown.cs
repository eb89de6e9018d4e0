/*
 * Makes a button non-interactable for a set time after StartCooldown is called, and shrinks an
 * image fill from 1 to 0 as that time runs out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ButtonCooldown : MonoBehaviour
{
    [SerializeField] private Button button;
    [SerializeField] private Image image;
    [SerializeField] private float cooldown = 3;

    public float Cooldown
    {
        set
        {
            cooldown = value;
            // Cancels any running cooldown and restores the button and fill, so a new length
            // applies only from the next StartCooldown.
            OnDisable();
        }
        get { return cooldown; }
    }

    private void Start()
    {
        image.fillAmount = 0;
    }
    
    private void OnDisable()
    {
        StopAllCoroutines();
        button.interactable = true;
        image.fillAmount = 0;
    }
    
    public void StartCooldown()
    {
        StartCoroutine(CooldownCoroutine());
    }
    
    IEnumerator CooldownCoroutine()
    {
        float cdEndTime = Time.time + cooldown;
        button.interactable = false;

        while (cdEndTime > Time.time)
        {
            // Remaining fraction of the cooldown. For example, with 3 s total and 1 s elapsed, the
            // fill is about 0.67.
            image.fillAmount = Mathf.Clamp01((cdEndTime - Time.time)/cooldown);
            yield return null;
        }

        image.fillAmount = 0;
        button.interactable = true;
    }
}
