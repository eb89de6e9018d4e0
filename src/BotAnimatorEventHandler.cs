/*
 * Forwards animation events from a bot's model to the Bot and TransformerController on it or its
 * parents. The kick is sent only when a TransformerController is present.
 */
using Controllers;
using UnityEngine;

public class BotAnimatorEventHandler : MonoBehaviour
{
    private Bot bot;
    private TransformerController transformer;

    private void Start()
    {
        bot = GetComponentInParent<Bot>();
        transformer = GetComponentInParent<TransformerController>();
    }

    public void OnAnimationEnd()
    {
        bot.OnAnimationEnd();
    }

    public void OnAnimationRecover()
    {
    }

    public void OnAnimationShoot()
    {
        
    }

    public void OnAnimationKick()
    {
        if (transformer != null)
        {
            transformer.Kick();
        }
    }
}
