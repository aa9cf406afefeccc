/*
 * Drives a bot player by running one behaviour node, forwarding Unity's Update and FixedUpdate to
 * that node's OnUpdate and OnFixedUpdate. Initialize must run first: it stores the move and shoot
 * targets and gives the bot its own copy of the configured BotController, bound to the player.
 * SetState swaps the node through the CurrentNode setter, which stops the previous node at most
 * once and starts the new one.
 */
using UnityEngine;

/// <summary>
/// BOT manager, keep data and control behavior tree
/// </summary>
public class Bot : MonoBehaviour
{
    public enum State
    {
        Idle = 0,
        GoingToPortal = 1,
        Battle = 2,
    }
    
    /// <summary>
    /// Serialized to show the running node in the inspector; every change goes through CurrentNode.
    /// </summary>
    [SerializeField] private IBehaviorNode _currentNode; // readonly, visible for debug purpose
    [SerializeField] private Bot_Battle _battleBot;
    [SerializeField] private Bot_GoingToPortal _goingToPortal;
    public State CurrentState;
    internal BotController BotController { get; private set; }

    public Transform MoveTarget;
    public Transform ShootTarget;

    public float RemainDistanceMax = 0.1f;
    public float MinDistanceIsMoving = 0.1f;

    public void Initialize(PlayerController playerController, Transform moveTarget, Transform target)
    {
        MoveTarget = moveTarget;
        ShootTarget = target;
        // Cloned so each bot gets its own controller state instead of sharing the config asset's
        // instance.
        BotController = (BotController) ScriptableObjectReferences.Instance.AIData.BotConfig.Clone();
        BotController.Initialize(playerController);
    }
    
    // Update is called once per frame
    void Update()
    {
        _currentNode?.OnUpdate();
    }
    
    void FixedUpdate()
    {
        _currentNode?.OnFixedUpdate();
    }
    
    /// <summary>
    /// parameter must be a Transform for GoingToPortal and a Bot_Battle for Battle, or the cast
    /// throws; Idle ignores it.
    /// </summary>
    public void SetState(State state, object parameter)
    {
        CurrentState = state;

        switch (state)
        {
            default:
                break;
            
            case State.Idle:
                CurrentNode = null; // default behavior
                break;
            
            case State.GoingToPortal:
                CurrentNode = new Bot_GoingToPortal(this, (Transform)parameter);
                _goingToPortal = (Bot_GoingToPortal)_currentNode;
                break;
            
            case State.Battle:
                // The given Bot_Battle object is used itself and rebound to this bot.
                Bot_Battle battleBot = (Bot_Battle)parameter;
                battleBot.Bot = this;
                CurrentNode = battleBot;
                _battleBot = battleBot;
                break;
        }
    }

    // group node state change to track unexpected early stop
    private IBehaviorNode CurrentNode
    {
        set
        {
            // Assigning the node already running does nothing, so it is not restarted.
            if (_currentNode == value) return;
            // A node that already terminated has run OnStop, so it is not stopped again.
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
