/*
 * Shows one player's score row: team and killer colors, a two-digit score, and medal icons read
 * from MedalManager. SetScore stores the score and fires the increment trigger. ShowScore, called
 * from outside code, then writes the text and updates the medal animator parameters.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

public class ScoreTextLine : MonoBehaviour, IUIAppliant, ICustomizationAppliant
{
    private static readonly int NewMedalHash = Animator.StringToHash("NewMedal");
    private static readonly int WinScoreHash = Animator.StringToHash("WinScore");

    public Animator Animator;
    public int PlayerIndex;
    [SerializeField] private Text   _scorePlayerText;
    [SerializeField] private Image  _scorePlayerSkullImage;
    [SerializeField] private Text   _playerNameText;

    private int _score;
    private int _lastMedalCount;
    
    public GameObject[]     Medals;
    public GameObject       MedalCounter;
    public Text ScorePlayerText               => _scorePlayerText;
    public Image ScorePlayerSkullImage        => _scorePlayerSkullImage;
    public Text PlayerNameText                => _playerNameText;
    public RectTransform RectTransform        => (RectTransform) transform;

    public void ApplyTeamColors(IAbstractPlayerDescriptor team)
    {
        team.PlayerCustomization.UI.ApplyPlayerColors(this);
    }

    public void ApplyKillerColors(PlayerDescriptor killer)
    {
        // A null killer hides the skull; otherwise the skull is shown in the killer's colors.
        if (killer == null)
        {
            ScorePlayerSkullImage.gameObject.SetActive(false);
        }
        else
        {
            ScorePlayerSkullImage.gameObject.SetActive(true);
            killer.PlayerCustomization.UI.ApplyKillerColors(this);
        }

    }

    public int Score => _score;

    internal void ResetScore()
    {
        _score                 = 0;
        // "D2" pads to two digits: 5 shows as "05", while 123 stays "123".
        ScorePlayerText.text   = _score.ToString("D2");
    }

    internal void SetScore(int score)
    {
        // An unchanged score skips the trigger, so rows whose score did not change don't animate
        // again on a leaderboard update.
        if (_score != score)
        {
            _score = score;
            Animator.SetTrigger(AnimatorConsts.IncrementScore);
        }
    }

    [UsedImplicitly]
    public void ShowScore()
    {
        ScorePlayerText.text = _score.ToString("D2");
        // NewMedal fires only when the medal count differs from the last one shown; WinScore is
        // set on every call.
        if (MedalCount != _lastMedalCount)
        {
            Animator.SetTrigger(NewMedalHash);
            _lastMedalCount = MedalCount;
        }
        Animator.SetInteger(WinScoreHash, MedalCount);

    }

    public int MedalCount => MedalManager.GetMedalCount(PlayerIndex);
    public void ShowMedals()
    {
        int medalCount = MedalCount;
        // With 3 icons and 5 medals, all 3 icons show plus the counter; icons are only turned on,
        // never off.
        for (int i = 0; i < Medals.Length && i < medalCount; i++)
        {
            Medals[i].SetActive(true);
        }
        if (medalCount > Medals.Length)
        {
            MedalCounter.SetActive(true);
        }
    }
    /// <summary>
    /// Set to 1 for active lines and 0 otherwise; ScoreTextManager adds it to its sort keys so
    /// active lines win ties.
    /// </summary>
    public int RankOrder;
}
