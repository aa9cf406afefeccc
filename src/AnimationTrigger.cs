/*
 * Reacts to anything entering this object's 2D trigger. It fires TriggerName on Animator and plays
 * the audio event if one is set. When a KillInBox is linked, it records who caused the kill: the
 * entering body's PlayerController, or for a bomb, its owner.
 */
using MyBox;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class AnimationTrigger : MonoBehaviour
{
    [Help("Set the trigger 'TriggerName' on 'Animator' when there is the event OnTriggerEnter2D.", NonEditor.MessageType.Info)]
    public Animator Animator;

    public string TriggerName;

    public KillInBox KillInBox;

    public AudioEventPlayer AudioEventPlayer;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Animator.SetTrigger(TriggerName);
        if (AudioEventPlayer != null)
        {
            AudioEventPlayer.PlayAudioEvent();
        }

        if (KillInBox != null)
        {
            var playerController = collision.attachedRigidbody.GetComponent<PlayerController>();
            if (playerController != null)
            {
                KillInBox.Triggerer = playerController;
            }
            else
            {
                var bombBehavior = collision.attachedRigidbody.GetComponent<BombBehavior>();
                if (bombBehavior != null)
                {
                    // A bomb passes the credit to its Owner, so KillInBox later kills with that
                    // player as Triggerer.
                    KillInBox.Triggerer = bombBehavior.Owner;
                }
            }
        }
    }
}
