/*
 * A portal that, once opened, swallows whatever touches its trigger. While the component is
 * enabled each entering object is deactivated. A player entering raises PlayerEnteredInVacuum,
 * directly when offline or through an RPC to all clients when online. With BombAspirePlayers set,
 * a bomb entering starts pulling every player controller toward the portal on each physics step.
 */
using System;
using System.Linq;
using MyBox;
using Photon.Pun;
using UnityEngine;


public class VacuumPortal : MonoBehaviour
{
    public event Action<PlayerController> PlayerEnteredInVacuum;
    public Animator Animator;
    public PhotonView PhotonView;
    public string EventName;
    [ReadOnly] public uint EventId;

    private bool _aspire;
    [Help("Compte le nombre de joueurs qui rentrent dans le portail.\n" +
         "Quand tous les joueurs sont rentrés la scène \"sélection de niveau\" est chargée.\n" +
         "Quand une bombe entre dans le portail, tous les joueurs sont aspirés.")]
    public float AspireForce = 10;

    public bool BombAspirePlayers;

    private void FixedUpdate()
    {
        if (_aspire)
        {
            // Each step covers a fraction Time.fixedDeltaTime times AspireForce of the remaining
            // distance; for example, 0.02 times 10 gives 20% per step.
            foreach (var controller in PlayerManager.Players.WhereNotNull()
                         .Select(p => p.PlayerController)
                         .WhereNotNull())
            {
                var rigidbody = controller.GetComponent<Rigidbody2D>();
                rigidbody.MovePosition(Vector2.Lerp(rigidbody.position, transform.position,
                    Time.fixedDeltaTime * AspireForce));
            }
        }
    }

    public void Open()
    {
        enabled = true;
        Animator.SetBool(AnimatorConsts.PortalOpen, true);
        IsOpened = true;
    }

    public void ShowIsFull()
    {
        // Skipped when NetworkManager.IsOnlineAndSlave is true.
        if (NetworkManager.IsOnlineAndSlave)
            return;

        Animator.SetBool(AnimatorConsts.AllPlayersInPortal, true);
    }

    public bool IsOpened { get; private set; }

    void OnTriggerEnter2D(Collider2D collision)
    {
        // Nothing happens until Open has run, since only Open sets IsOpened.
        if (!IsOpened)
            return;


        if (BombAspirePlayers)
        {
            if (collision.gameObject.GetComponent<BombBehavior>() != null)
            {
                _aspire = true;
            }
        }


        if (enabled)
        {
            // The object is deactivated before the player check; GetComponent still finds
            // components on an inactive object.
            collision.gameObject.SetActive(false);
        }


        var player = collision.gameObject.GetComponent<PlayerController>();
        if (player != null)
        {
            if (PhotonNetwork.InRoom)
            {
                // Online the RPC carries no player, so every listener receives null.
                PhotonView.RPC(nameof(RaisePlayerEnteredInVacuum), RpcTarget.All);
                PlayAudioEvent();
            }
            else
            {
                PlayerEnteredInVacuum?.Invoke(player);
                PlayAudioEvent();
            }
        }
    }

    [PunRPC]
    private void RaisePlayerEnteredInVacuum()
    {
        PlayerEnteredInVacuum?.Invoke(null);
    }

    private void PlayAudioEvent()
    {
            // An id of 0 means none is set, so the sound is played by event name instead.
            if (EventId == 0)
            {
                AudioHelpers.PlaySound(EventName, gameObject);
            }
            else
            {
                AudioHelpers.PlaySound(EventId, gameObject);
            }
    }
}
