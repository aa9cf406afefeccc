/*
 * Fills a rule summary with UIImageConfig sprites for the match condition, bomb, point target and
 * arena, read from the static PartyConfig. When a MainMenuManager instance exists, all four images
 * are hidden instead. It runs on every enable, so it shows PartyConfig as it stands at that
 * moment.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

public class GameRuleSet : MonoBehaviour
{
    public UIImageConfig UIImageConfig;
    public Image MatchMode;
    public Image BombType;
    public Image PointsNumber;
    public Image Arena;

    private void OnEnable()
    {
        if (MainMenuManager.Instance != null)
        {
            MatchMode.enabled = false;
            BombType.enabled = false;
            PointsNumber.enabled = false;
            Arena.enabled = false;
        }
        else
        {
            MatchMode.enabled = true;
            BombType.enabled = true;
            PointsNumber.enabled = true;
            Arena.enabled = true;

            MatchMode.sprite = UIImageConfig.ArenaConditionImages[PartyConfig.Condition];

            // Full random takes precedence over plain random. Only when neither is set is the
            // specific bomb looked up, so it must be a key in BombImages.
            if (PartyConfig.BombFullRandom)
            {
                BombType.sprite = UIImageConfig.FullRandomBomb;
            }
            else if (PartyConfig.BombRandom)
            {
                BombType.sprite = UIImageConfig.RandomBomb;
            }
            else
            {
                BombType.sprite = UIImageConfig.BombImages[PartyConfig.Bomb];
            }
            

            PointsNumber.sprite = UIImageConfig.PointsNumberImages[PartyConfig.PointsNumber];

            if (PartyConfig.ArenaFullRandom)
            {
                Arena.sprite = UIImageConfig.FullRandomArena;
            }
            else if (PartyConfig.Arena == null || string.IsNullOrEmpty(PartyConfig.Arena.ScenePath))
            {
                Arena.sprite = UIImageConfig.RandomArena;
            }
            else 
            {
                Arena.sprite = UIImageConfig.ArenaNameImages[PartyConfig.Arena];
            }

        }
    }
}
