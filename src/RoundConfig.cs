/*
 * Round settings asset whose nullable runtime round count falls back to the serialized default of
 * 3 when null, plus draw and score-delay options.
 */
using MyBox;
using UnityEngine;

public class RoundConfig : ScriptableObject
{
    [SerializeField]
    private int DefaultRoundCount = 3;

    public int? RuntimeRoundCount { private get; set; }

    public int RoundCount => RuntimeRoundCount ?? DefaultRoundCount;

    public bool AllowDraw = true;
    [ConditionalField(nameof(AllowDraw), true)]
    public float CountScoreAfterDuration = 1f;
}
