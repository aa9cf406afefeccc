/*
 * Draws a score as a row of animated point markers. SetMaxScore shows one marker per attainable
 * point and hides the rest. AddPoints accumulates the score and lights the markers between the old
 * and new totals.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ScoreLine : MonoBehaviour, IScoreDrawer
{
    private static readonly int EnabledHash = Animator.StringToHash("Enabled");
    public Animator[]           ScorePoints;
    public RectTransform        ScorePointReference;
    public GameObject           ScorePointPrefab;
    public Text                 ScoreText;
    public bool                 AutoUpdate;
    
    [ReadOnly] public float ScorePointLength  = 1 / 10f;
    [Range(0.001f, 0.1f)]
    public float ScorePointsSpace   = 1 / 100f;
    [Range(1, 10)]
    public int ScorePointsToDraw    = 3;

    private int _currentPlayerScore;

    public int Score => _currentPlayerScore;

    public void SetMaxScore(int maxScore)
    {
        for (int i = 0; i < ScorePoints.Length; i++)
        {
            if (i < maxScore) ScorePoints[i].gameObject.SetActive(true);
            else ScorePoints[i].gameObject.SetActive(false);
        }
    }

    public void AddPoints(int points)
    {
        int last = _currentPlayerScore;
        _currentPlayerScore += points;
        // With a score of 2, adding 3 lights indices 2, 3 and 4; indices past the array are
        // skipped, and zero or negative points light nothing.
        for (int i = last; i < _currentPlayerScore && i < ScorePoints.Length; i++)
        {

            ScorePoints[i].SetBool(EnabledHash, true);
            // Keeps the lit state if the marker is later hidden and shown again.
            ScorePoints[i].keepAnimatorControllerStateOnDisable = true;
        }
    }
}
