using UnityEngine;

public partial class ScoreText : MonoBehaviour, IScoreDrawer
{
}
