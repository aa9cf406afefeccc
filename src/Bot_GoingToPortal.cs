/*
 * Node that sends its bot to a portal. On start it makes the portal the move target. On each
 * physics step it moves toward the portal, and it jumps when roughly level with it while the
 * portal reports open.
 */
using System;
using UnityEngine;

[Serializable]
public class Bot_GoingToPortal : IBehaviorNode
{
    public float Duration { get; } = 5f;

    internal Bot Bot;
    
    public Transform Portal;
    
    private VacuumPortal _portal;

    /// <summary>
    /// portal must carry a VacuumPortal, because OnFixedUpdate reads its IsOpened.
    /// </summary>
    public Bot_GoingToPortal(Bot bot, Transform portal)
    {
        Bot = bot;
        Portal = portal;
        
        // Get corresponding portal component for what we do (detect when opened / closed for instance, etc)
        _portal = portal.GetComponent<VacuumPortal>();
    }
    
    public void OnStart()
    {
        Bot.MoveTarget = Portal;
    }

    public void OnUpdate()
    { }
    
    public void OnFixedUpdate()
    {
        if (Bot.MoveTarget != null)
        {
            var vectorToTarget = (Bot.MoveTarget.position - Bot.BotController.Transform.position);
            Bot.BotController.Move(vectorToTarget);
            
            // Within 0.1 units horizontally of an opened portal the bot jumps, for example at an x
            // offset of 0.05; otherwise it only walks.
            if (Mathf.Abs(vectorToTarget.x) < 0.1f && _portal.IsOpened)
            {
                Bot.BotController.Jump();
            }
        }
    }

    public void OnStop()
    { }

    public bool Terminated { get; set; }
}
