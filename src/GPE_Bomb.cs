/*
 * A pickup that hands one bomb to the first player who touches it. The bomb is fetched from
 * SpawnManager using the BombToGive prefab. The collider and sprite are then hidden and the
 * animator flag cleared for the configured respawn delay, after which everything is restored.
 */
using System.Collections;
using UnityEngine;

public sealed class GPE_Bomb : MonoBehaviour
{
    public GameObject BombToGive;

    [SerializeField]
    [ConditionalField(nameof(_circleCollider2D))]
    private CircleCollider2D _circleCollider2D;

    [SerializeField]
    [ConditionalField(nameof(_visual))]
    private SpriteRenderer _visual;

    [SerializeField]
    [ConditionalField(nameof(_animator))]
    private Animator _animator;

    private GameObject _bombToGive;

    private void OnTriggerEnter2D(Collider2D other)
    {
        PlayerController player = other.GetComponent<PlayerController>();
        if (player != null && BombToGive != null)
        {
            // BombToGive is moved into _bombToGive and set to null, so touches during the cooldown
            // give nothing until the coroutine puts it back.
            _bombToGive = BombToGive;
            BombToGive = null;
            player.AddBomb(SpawnManager.Instance.GetObject(_bombToGive));
            StartCoroutine(DisableTriggerCoroutine());
        }
    }

    private IEnumerator DisableTriggerCoroutine()
    {
        _circleCollider2D.enabled = false;
        _visual.enabled = false;
        if (_animator != null)
        {
            _animator.SetBool(AnimatorConsts.Enabled, false);
        }

        yield return Yielders.Get(GameplayConfigManager.Config.BombGPERespawnDelay);
        _circleCollider2D.enabled = true;
        _visual.enabled = true;
        if (_animator != null)
        {
            _animator.SetBool(AnimatorConsts.Enabled, true);
        }

        BombToGive = _bombToGive;
    }
}
