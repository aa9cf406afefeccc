/*
 * Copies AchievementHelpers.AchievementsArray into a read-only inspector field each time the asset
 * is validated.
 */
using MyBox;
using UnityEngine;

public class AchievementsConfig : ScriptableObject
{
    [Tooltip("Achievements can only be edited in code. Here for reference.")]
    [ReadOnly]
    public string[] Achievements;

    private void OnValidate()
    {
        Achievements = AchievementHelpers.AchievementsArray;
    }
}
