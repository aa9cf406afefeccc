/*
 * Applies a jump to a PlayerController's rigidbody and shortens it when the button is released.
 * Jump adds upward force scaled by factor. Before that it adds a sideways push when touching a
 * wall but not the ground, and it pushes the ground body down by the same amount. HighJump then
 * waits at least MinJumpDuration and until Jump is released, and cuts any remaining upward speed
 * by MinJumpFactor.
 */
using System;
using System.Collections;
using InControl;
using UnityEngine;

[Serializable]
public class PlayerJump
{
    public float JumpForce = 1f;
    public float MinJumpFactor = 0.5f;
    public float MinJumpDuration = 0.5f;
    public float MomentumGravityScale = 0.9f;

    private PlayerController _player;
    private PlayerContactAnalyzer _contactAnalyzer;
    private bool _jumping = false;

    public void Initialize(PlayerController player, PlayerContactAnalyzer contactAnalyzer)
    {
        _player = player;
        _contactAnalyzer = contactAnalyzer;
    }

    public void Jump(float factor)
    {
        if (_jumping)
        {
            return;
        }

        if (_contactAnalyzer.OnWall && !_contactAnalyzer.OnGround)
        {
            var force = _player.GlobalPhysicsFactor * _player.GppConfig.WallJumpFactor.x;
            // A wall on the left gives a positive force, pushing the player right and away from
            // it.
            force *= _contactAnalyzer.WallOnLeft ? 1 : -1;
            _player.Rigidbody.AddForce(Vector2.right * force);
        }

        float jumpForce = JumpForce * _player.GlobalPhysicsFactor * factor;
        
        
        _player.Rigidbody.AddForce(Vector2.up * jumpForce);
        if (_contactAnalyzer.Ground != null)
        {           
            _contactAnalyzer.Ground.AddForceAtPosition(-Vector2.up * jumpForce, _player.transform.position);
        }

        _player.StartCoroutine(HighJump());
    }

    private IEnumerator HighJump()
    {
        float startJumpTime = Time.time;
        yield return Yielders.FixedUpdate;
        while (true)
        {
            if (Time.time - startJumpTime > MinJumpDuration && !_player.PlayerActions.Jump.IsPressed)
            {
                break;
            }
            yield return null;
        }

        // Only rising speed is cut: with MinJumpFactor 0.5, an upward speed of 8 becomes 4, while
        // a falling body is untouched.
        if (_player.Rigidbody.velocity.y > 0)
        {
            _player.Rigidbody.velocity = _player.Rigidbody.velocity.SetY(_player.Rigidbody.velocity.y * MinJumpFactor);
        }

        _jumping = false;
    }
}
