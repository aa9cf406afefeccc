/*
 * Battle behaviour that is both a node run by Bot and the owner of its own child nodes. Each
 * update it advances the child, then counts down a wait timer, and when that ends it acts on
 * _state. DecideWhatToDo draws a weighted random Decision, while Idle, Roaming and Shoot each
 * create a child lasting a random time from that decision. Children that expire call SetState back
 * to DecideWhatToDo, which closes the loop.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class Bot_Battle : IBehaviorOwner, IBehaviorNode, ICloneable
{
    public enum State
    {
        DecideWhatToDo = BaseBehaviorNode.DecideWhatToDoState,
        Idle = BaseBehaviorNode.IdleState,
        Roaming,
        FindShootTarget,
        Shoot,
    }

    /// <summary>
    /// One weighted choice: Weight feeds AIUtils.WeightedRandom and Duration bounds the child
    /// node's random lifetime.
    /// </summary>
    [Serializable]
    public struct Decision
    {
        [Range(1,20)]
        public int Weight;
        public State State;
        [MinMaxRange(.01f, 20f)]
        public RangedFloat Duration;
    }
    
    [SerializeField] private State _state = State.DecideWhatToDo; // current state
    
    public float Duration { get; } = 120f;
    
    [MinMaxRange(0f, 10f)]
    public RangedFloat ThinkingTime;
    
    [MinMaxRange(0f, 10f)]
    public RangedFloat RoamingDistance;
    
    public Decision[] Decisions;

    private float _waitTimer;
    private RangedFloat _waitRange;
    private Decision _decision;
    public Bot Bot { get; set; }

    [SerializeField] private IBehaviorNode _currentNode;

    public void OnUpdate()
    {
        _currentNode?.OnUpdate();

        // While waiting, the child still runs but no state is acted on.
        if (_waitTimer > 0)
        {
            _waitTimer -= Time.deltaTime;
            return;
        }

        switch (_state)
        {
            // random decide what to do
            case State.DecideWhatToDo:
                MakeDecision();
                break;
            
            // just stop
            case State.Idle:
                // A plain base node just waits out its duration and then returns to deciding.
                CurrentNode = new BaseBehaviorNode(this, _decision.Duration.GetRandomInRange() );
                break;

            case State.Roaming:
                CurrentNode = new Bot_Roaming(this, RoamingDistance, _decision.Duration.GetRandomInRange());
                break;
            
            case State.FindShootTarget:
                // No node is created; the state goes back to deciding without calling SetState, so
                // no thinking time is drawn.
                _state = State.DecideWhatToDo;
                break;
            
            case State.Shoot:
                CurrentNode = new Bot_Shooting(this, _decision.Duration.GetRandomInRange());
                break;
        }
        
        // sync wait time with duration
        if (_currentNode != null)
        {
            // Runs after every state that is acted on, including deciding. After MakeDecision it
            // replaces the thinking time with what is left of the previous child, which is below
            // zero once that child expired, so the chosen state starts on the next update.
            _waitTimer = _currentNode.Duration;
        }
    }

    private void MakeDecision()
    {
        // Weights are copied in Decisions order, so the returned index maps back to the same
        // entry; an empty Decisions array makes WeightedRandom throw.
        int decisionIndex = AIUtils.WeightedRandom(Decisions.Select(d => d.Weight).ToArray());
        _decision = Decisions[decisionIndex];
        SetState( (int) _decision.State );
    }
    
    public void SetState(int state)
    {
        _state = (State)state;
        // Every state change, including the one an expiring child requests, draws a random
        // thinking pause.
        _waitTimer = ThinkingTime.GetRandomInRange();
    }

    public void OnStart()
    { }
    
    public void OnFixedUpdate()
    {
        _currentNode?.OnFixedUpdate();
    }

    public void OnStop()
    { }
    
    /// <summary>
    /// Copies the tuning data only; Bot, the child node and _state start fresh, with _state back at
    /// DecideWhatToDo.
    /// </summary>
    public object Clone()
    {
        return new Bot_Battle
        {
            Decisions = Decisions.ToArray(),
            RoamingDistance = RoamingDistance,
            ThinkingTime = ThinkingTime,
        };
    }
    public bool Terminated { get; set; }

    // group node state change to track unexpected early stop
    private IBehaviorNode CurrentNode
    {
        set
        {
            // Same guard as in Bot: assigning the same node does nothing, and a node is stopped
            // only if it has not terminated.
            if (_currentNode == value) return;
            if (_currentNode != null && !_currentNode.Terminated)
            {
                _currentNode.OnStop();
                _currentNode.Terminated = true;
            }

            _currentNode = value;
            _currentNode?.OnStart();
        }
    }
}
