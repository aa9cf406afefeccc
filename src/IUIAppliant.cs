/*
 * Extends ICustomizationAppliant with a player's score text, skull image and name text.
 */
using UnityEngine.UI;

public interface IUIAppliant : ICustomizationAppliant
{
    Text ScorePlayerText { get; }
    Image ScorePlayerSkullImage { get; }
    Text PlayerNameText { get; }
}
