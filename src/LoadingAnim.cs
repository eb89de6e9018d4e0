/*
 * Cycles a Text component through the texts array, one entry every delta seconds. It uses unscaled
 * time, so it keeps advancing while the time scale is zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingAnim : MonoBehaviour
{
    public float delta = 0.5f;
    public string[] texts;

    private float nextTime;
    private int i;
    private Text txt;

    private void Awake()
    {
        txt = GetComponent<Text>();

        txt.text = texts[i];
        nextTime = Time.unscaledTime + delta;
    }
    private void Update()
    {
        if (nextTime < Time.unscaledTime)
        {
            i = (i + 1) % texts.Length;
            txt.text = texts[i];
            nextTime = Time.unscaledTime + delta;
        }
    }
}
