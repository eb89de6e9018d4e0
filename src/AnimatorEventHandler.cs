/*
 * Receives animation events on the animated model and forwards them to the PlayerController found
 * in the scene. The reload and step events skip the controller and play sounds directly through
 * AudioManager at full volume.
 */
using Controllers;
using Managers;
using UnityEngine;

public class AnimatorEventHandler : MonoBehaviour
{
    private PlayerController playerController;

    private void Start()
    {
        // Looked up only once, so a PlayerController must already exist when Start runs.
        playerController = FindObjectOfType<PlayerController>();
    }

    public void OnAnimationEnd()
    {
        playerController.OnAnimationEnd();
    }

    public void BecameRobot()
    {
        playerController.BecameRobot();
    }

    public void BecameDragon()
    {
        playerController.BecameDragon();
    }

    public void OnAnimationKick()
    {
        playerController.OnAnimationKick();
    }

    public void OnAnimationPunch()
    {
        playerController.OnAnimationPunch();
    }

    public void OnAnimationShoot()
    {
        playerController.OnAnimationShoot();
    }

    public void OnAnimationReload()
    {
        AudioManager.PlaySound("Reload", 1f);
    }

    public void OnAnimationRecover()
    {
        playerController.OnAnimationRecover();
    }

    public void OnStep()
    {
        AudioManager.PlaySound("Step1", 1f);
    }
}
