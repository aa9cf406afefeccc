/*
 * Moves a bomb toward the nearest living enemy. Initialize snapshots the transforms of in-game
 * players who are not dead and not on Owner's team, and starts a coroutine that ramps a guidance
 * weight along the AutoGuidedOverTime curve. It also subscribes to PlayerController.PlayerDied,
 * and Dispose unsubscribes. On each physics step it first waits StartDetectionDelay, then picks
 * the closest candidate within DetectionDistance. While it has a target, it blends rotation and
 * velocity toward that target by the guidance weight, and then runs the base screen-wrap logic.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyBox;
using UnityEngine;

public class AutoAimBomb : BombBehavior
{
    [Range(0f, 1f)]
    public float AngularSpeed;

    public float Speed;

    public AnimationCurve AutoGuidedOverTime;

    [ReadOnly]
    public Transform Target;

    [ReadOnly]
    public List<Transform> PossibleTargets;

    public float DetectionDistance;
    public float StartDetectionDelay = .2f;

    private float _startTimeFindTarget;

    public override void Initialize()
    {
        base.Initialize();
        // Candidates are captured once here, so players who join later are never targeted.
        PossibleTargets = PlayerManager.IngamePlayers.Where(p => p != null && !p.IsSameTeam(Owner) && !p.IsDead).Select(p => p.transform).ToList();
        StartCoroutine(UpdateAutoGuide());
        PlayerController.PlayerDied += OnPlayerDied;
        _startTimeFindTarget       =  Time.time;
    }

    private void OnPlayerDied(PlayerController deadplayer, PlayerController killer)
    {
        // Drops the dead player and picks again, so the bomb stops chasing a corpse; Target may
        // become null and be searched again in FixedUpdate.
        PossibleTargets.Remove(deadplayer.transform);
        Target = FindTarget();
    }

    public override void Dispose()
    {
        base.Dispose();
        PlayerController.PlayerDied -= OnPlayerDied;
    }

    private float _autoGuide = 0f;

    private IEnumerator UpdateAutoGuide()
    {
        _autoGuide = 0;
        float startTime = Time.time;
        // The ramp lasts until the last key's time; after that the loop ends and _autoGuide keeps
        // the last evaluated value.
        float duration  = AutoGuidedOverTime.keys.Last().time;
        while (Time.time - startTime < duration) {
            // Yields before evaluating, so during the first frame after Initialize _autoGuide
            // stays 0 and no steering happens.
            yield return null;
            var timeSinceStart = Time.time - startTime;
            _autoGuide = AutoGuidedOverTime.Evaluate(timeSinceStart);
        }
    }

    protected override void FixedUpdate()
    {
        if (Target != null) {
            MoveToTarget();
        } else if (Time.time - _startTimeFindTarget > StartDetectionDelay) {
            Target = FindTarget();
        }

        base.FixedUpdate();
    }

    private void MoveToTarget()
    {
        Vector3 targetDir      = Target.position - transform.position;
        float   bombMovingAngle = VectorHelpers.GetAngle180L180(Vector2.right, targetDir.normalized);
        // Mathf.Lerp clamps its factor to 0..1; e.g. AngularSpeed 0.5 and _autoGuide 0.4 turn the
        // bomb 20% of the remaining gap each step.
        bombMovingAngle = Mathf.Lerp(RigidBody.rotation, bombMovingAngle, AngularSpeed * _autoGuide);
        RigidBody.rotation = bombMovingAngle;
        // Velocity is pulled toward Speed along the facing direction; at _autoGuide 1 it snaps
        // fully to that velocity.
        RigidBody.velocity = Vector2.Lerp(RigidBody.velocity, transform.right * Speed, _autoGuide);
    }

    /// <summary>
    /// Ignores contact with its owner. Otherwise it marks first contact, and with ExplodeOnContact
    /// it kills the player hit, or explodes without a victim when it hits something else.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        PlayerController player = collision.collider.GetComponent<PlayerController>();
        if (player != Owner) {
            _animator.SetBool(AnimatorConsts.FirstContactDone, true);
            if (ExplodeOnContact) {
                if (player != null) {
                    Explode(player);
                } else {
                    Explode();
                }
            }
        }
    }

    private Transform FindTarget()
    {
        // Sorting by squared distance avoids square roots. An empty list gives null, and the
        // nearest candidate is rejected when it is not strictly within DetectionDistance.
        var first = PossibleTargets.OrderBy(t => Vector2.SqrMagnitude(t.position - transform.position))
                      .FirstOrDefault();

        return first != null &&
               Vector2.Distance(first.transform.position, transform.position) < DetectionDistance
                   ? first
                   : null;
    }
}
