/*
 * Holds two private player-controller lists named for its own team and the other team.
 */
using System.Collections.Generic;
using UnityEngine;

public class GPE_Basket : MonoBehaviour
{
    List<PlayerController> MyTeam = new List<PlayerController>();
    List<PlayerController> OtherTeam = new List<PlayerController>();
}
