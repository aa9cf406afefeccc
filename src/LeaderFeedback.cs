/*
 * For the party leader only, spawns a crown under SpawnManager's spawn target and moves it onto
 * this object every Delay seconds until the player dies, then hides it.
 */
using System.Collections;
using UnityEngine;

public class LeaderFeedback : MonoBehaviour
{
    public GameObject CrownPrefab;
    public PlayerController PlayerController;
    public float Delay;
    private Transform _transform;
    private Transform _leaderFeedbackElement;

    private void Start()
    {
        _transform = transform;
        if (PartyHelpers.IsPartyLeader(PlayerController))
        {
            GameObject crown = Instantiate(CrownPrefab, _transform.position, Quaternion.identity, SpawnManager.Instance.SpawnTarget);
            _leaderFeedbackElement = crown.transform;

            StartCoroutine(PlaceElement());
        }
    }
    private IEnumerator PlaceElement()
    {
        while (!PlayerController.IsDead)
        {
            yield return Yielders.Get(Delay);
            // The crown jumps from one snapshot to the next, so it trails the player by up to
            // Delay seconds.
            _leaderFeedbackElement.transform.position = _transform.position;
        }

        _leaderFeedbackElement.gameObject.SetActive(false);
    }
}
