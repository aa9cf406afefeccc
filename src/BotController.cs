/*
 * Turns bot move, jump and shoot requests into calls on a PlayerController, and does nothing while
 * that player's input is inactive. Initialize must be called before Move, Jump or Shoot: it binds
 * the player and records its starting position. Move also makes the player jump when it is asked
 * to go sideways but has barely moved since the previous call.
 */
using System;
using UnityEngine;

[Serializable]
public class BotController : ICloneable
{
    private PlayerController _playerController;
    public Transform Transform => _playerController.transform;

    public float RemainDistanceMax = 0.1f;
    public float MinDistanceIsMoving = 0.1f;
    
    // Last position, to know if bot is moving
    private Vector2 _lastPos;
    
    public void Initialize(PlayerController playerController)
    {
        _playerController = playerController;
        _lastPos = _playerController.transform.position;
    }

    public void Move(Vector2 direction)
    {
        if (!_playerController.InputActive)
            return;
        
        // Move
        _playerController.MoveHorizontally(direction.x, 0, 1);
            
        // Jump when going up and not moving
        if (Mathf.Abs(direction.x) > RemainDistanceMax 
            && direction.y >= 0 
            && Mathf.Abs(_playerController.transform.position.x - _lastPos.x) < MinDistanceIsMoving)
        {
            // Example with the defaults: direction (2, 0) when x changed by only 0.05 since the
            // last Move passes all three tests and jumps, since the bot is treated as blocked.
            _playerController.Jump(1);
        }
        
        // store last position to compare later
        _lastPos = _playerController.transform.position;
    }

    internal void Jump()
    {
        if (!_playerController.InputActive)
            return;
        
        _playerController.Jump(1);
    }

    public void Shoot(Vector2 direction)
    {
        if (!_playerController.InputActive)
            return;
        
        _playerController.ThrowBomb_Bot(direction);
    }

    /// <summary>
    /// Copies the tuning values and the player binding but not _lastPos, which Initialize sets.
    /// </summary>
    public object Clone()
    {
        return new BotController
        {
            RemainDistanceMax = RemainDistanceMax,
            MinDistanceIsMoving = MinDistanceIsMoving,
            _playerController = _playerController,
        };
    }
}
