/*
 * Behaviour nodes for the bot's battle logic. The base node counts its duration down on each
 * update, marks itself terminated when the time runs out, and then asks its owner to go back to
 * deciding. Bot_Roaming chooses a random point left or right of the bot and walks toward it on
 * each physics step. Bot_Shooting also throws a bomb in a random direction every ShootDelay
 * seconds.
 */
using System;
using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;
using UnityEngine.Assertions;

[Serializable]
public class BaseBehaviorNode : IBehaviorNode
{
    /// <summary>
    /// State numbers shared with Bot_Battle.State, whose DecideWhatToDo and Idle members take these
    /// values.
    /// </summary>
    public const int DecideWhatToDoState = 50;
    public const int IdleState = 100;

    // Fields
    protected readonly IBehaviorOwner Owner;
    
    private float _stateRemainingTime;
    
    // Constructor
    public BaseBehaviorNode(IBehaviorOwner owner, float duration)
    {
        Owner = owner;
        _stateRemainingTime = duration;
    }
    
    /// <summary>
    /// Bot_Battle copies this into its wait timer right after creating the node, while it still
    /// equals the full duration.
    /// </summary>
    public float Duration => _stateRemainingTime; // state remaining time
    
    public virtual void OnStart()
    {
        Terminated = false;
    }
    
    public virtual void OnUpdate()
    {
        // Stopped nodes ignore updates, so OnStop runs only once from here.
        if (Terminated)
        {
            return;
        }

        _stateRemainingTime -= Time.deltaTime;
        
        // Change for DecideWhatToDo state if expired
        if (_stateRemainingTime < 0)
        {
            // Example: a duration of 2 with 0.5s frames goes to 1.5, 1.0, 0.5 and 0.0, and
            // terminates only on the fifth update at -0.5, since zero is not below zero.
            Terminated = true;
        }
        
        if (Terminated)
        {
            OnStop();
        }
    }
    
    public virtual void OnFixedUpdate()
    {
    }

    public virtual void OnStop()
    {
        // default behavior is just going back to deciding zone
        Owner.SetState(DecideWhatToDoState);
    }
    
    public bool Terminated { get; set; }
}

[Serializable]
public class Bot_Roaming : BaseBehaviorNode
{
    public Bot_Roaming(IBehaviorOwner owner, RangedFloat distance, float duration) : base(owner, duration)
    {
        // Chooses -1 or 1 so the target lies the random distance to the left or right, at the
        // bot's current height.
        var randomSign = GameplayHelpers.GetRandomElement(new[] {-1f, 1f});

        Owner.Bot.MoveTarget.position =
            Owner.Bot.BotController.Transform.position.ToVector2()
            + new Vector2(distance.GetRandomInRange() * randomSign, 0);
    }
    
    public override void OnFixedUpdate()
    {
        // Passes the full vector to the target, so the controller's jump check sees its horizontal
        // size.
        Owner.Bot.BotController.Move(Owner.Bot.MoveTarget.position - Owner.Bot.BotController.Transform.position);
    }
}

[Serializable]
public class Bot_Shooting : BaseBehaviorNode
{
    public float ShootDelayInit;
    public float ShootDelay = 2.0f;
    private float _lastShootTime;
    
    private GameplayGlobalsConfig GppConfig => GameplayConfigManager.Config;
    
    public Bot_Shooting(IBehaviorOwner owner, float duration) : base(owner, duration)
    {
        // Backdates the last shot so the first one fires once more than ShootDelayInit seconds
        // have passed; field initializers have already set ShootDelay to 2 here.
        _lastShootTime = Time.time - ShootDelay + ShootDelayInit;
    }
    
    public override void OnUpdate()
    {
        base.OnUpdate();

        // tick shoot
        if (Time.time > _lastShootTime + ShootDelay) // shoot every X second
        {
            // Gets a random direction and passes 360 / DirectionsCount as the angle step, using
            // integer division, so 8 directions give 45.
            var shootDir = VectorHelpers.GetVector2ModuloAngle(VectorHelpers.GetRandomVector(), 360/GppConfig.DirectionsCount);
            Owner.Bot.ShootTarget.position = Owner.Bot.BotController.Transform.position + shootDir.ToVector3(); ;
            Owner.Bot.BotController.Shoot(shootDir);
            _lastShootTime = Time.time;
        }
    }
}
