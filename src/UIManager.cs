/*
 * Persistent UI hub that is kept across scene loads and reached through the static Instance. On
 * Awake it sets a fullscreen resolution, runs each listed initializable, hooks party events to
 * animator triggers and coin rewards, and applies the saved language. Each frame it watches
 * fullscreen state and window size, locking windowed sizes to 16:9 and broadcasting
 * ResolutionChanged. The public methods are thin entry points to the animator, name prompt, coins,
 * scores and fight start.
 */
using System;
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    [ConditionalField]
    public Animator Animator;
    [ConditionalField]
    public CoinCounter CoinCounter;
    [ConditionalField]
    public CoinReward CoinReward;
    public PhotonView PhotonView;
    public ScoreManagerBase ScoreManager;
    public GameObject FullRandomMapBG;
    public GameObject RandomMapBG;
    [ReadOnly]
    public MonoBehaviour[] Initializables;
    public TakeLanguageFont[] TextTranslates;
    public ParticleSystem VictoryFX;
    public Text VictoryText;
    public Text VictoryNameText;
    /// <summary>
    /// Last window size seen by Update as (width, height), used to detect resizes.
    /// </summary>
    private (int, int) _resolution;
    private bool _isFullscreen;

    public static event Action<int, int> ResolutionChanged;
    private Resolution _maxResolution;
    public AskNameManager AskNameManager;
    public bool HasNewLeader;

    public static UIManager Instance { get; private set; }

    private GlobalGameConfig Config => ScriptableObjectReferences.Instance.GlobalGameConfig;

    public ScoreTextManager ScoreTextManager;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this);
        // currentResolution, read next, becomes the size used for fullscreen here and whenever
        // fullscreen is entered again.
        Screen.SetResolution(128, 72, false);

        _maxResolution = Screen.currentResolution;
        Screen.SetResolution(_maxResolution.width, _maxResolution.height, true, _maxResolution.refreshRate);

        // Every Initializables entry must implement IInitializable, or Cast throws when the
        // sequence is enumerated.
        Initializables.Cast<IInitializable>().Foreach(i => i.Initialize());
        PartyManager.FightEnded += OnFightEnded;
        PartyManager.RoundEnded += OnRoundEnded;
        _resolution = (Screen.width, Screen.height);
        // CoinReward must be assigned, since the handler is built from it here and again in
        // OnDestroy to unsubscribe.
        PartyManager.PartyEnds += CoinReward.GiveReward;
        TranslationManager.Instance.SetLanguage(SettingsManager.Language);
    }

    private void OnDestroy()
    {
        PartyManager.FightEnded -= OnFightEnded;
        PartyManager.RoundEnded -= OnRoundEnded;
        PartyManager.PartyEnds -= CoinReward.GiveReward;
    }

    internal void PauseGame()
    {
        Animator.SetTrigger(AnimatorConsts.Pause);
    }

    private void OnFightEnded()
    {
        Animator.SetTrigger(AnimatorConsts.FightEnd);
    }

    private void OnRoundEnded(bool partyEnd, bool draw)
    {
        if (partyEnd)
        {
            Animator.SetTrigger(AnimatorConsts.PartyEnd);
        }
        else
        {
            Animator.SetTrigger(AnimatorConsts.RoundEnd);
            Animator.SetBool(AnimatorConsts.Draw, draw);
        }
    }

    private void Update()
    {
        // Entering fullscreen resets to the stored maximum resolution without raising
        // ResolutionChanged. Leaving fullscreen only updates the flag, and the size check resumes
        // on the next frame.
        if (_isFullscreen != Screen.fullScreen)
        {
            _isFullscreen = Screen.fullScreen;
            if (_isFullscreen)
            {
                Screen.SetResolution(_maxResolution.width, _maxResolution.height, true, _maxResolution.refreshRate);
                _resolution.Item2 = Screen.height;
                _resolution.Item1 = Screen.width;
            }
        }
        else if (_resolution.Item1 != Screen.width || _resolution.Item2 != Screen.height)
        {
            _resolution.Item2 = Screen.height;
            _resolution.Item1 = Screen.width;
            // The width is replaced by height times 16/9 in integer math: a 1000x600 window
            // becomes 1066x600, and listeners receive that adjusted size.
            _resolution.Item1 = _resolution.Item2 * 16 / 9;
            Screen.SetResolution(_resolution.Item1, _resolution.Item2, Screen.fullScreen);
            ResolutionChanged?.Invoke(_resolution.Item1, _resolution.Item2);
        }
    }

    public void AskName(Action<string> setCustomName, Action cancel, UIAction uiAction)
    {
        AskNameManager.Device = uiAction;
        AskNameManager.AskValidated = setCustomName;
        AskNameManager.AskCancelled = cancel;
        AskNameManager.enabled = true;
    }

    public void PlayNewLeaderIfAny()
    {
        // Clearing the flag before playing means the sound plays once each time HasNewLeader is
        // set.
        if (HasNewLeader)
        {
            HasNewLeader = false;
            AudioHelpers.PlaySound(WwiseID.PLAY_NEWLEADER, gameObject);
        }
    }

    public void EnablePlayersInput()
    {
        PlayerController.InputLocked = false;
    }

    public void UpdateCoinCount()
    {
        CoinCounter.UpdateCoinCount();
    }

    public void OnScoreCanvasEnabled()
    {
        ScoreTextManager.TakeLanguageFonts.Foreach(t => t.UpdateText());
    }

    public void StartFight()
    {
        PartyManager.Instance.StartFight();
    }
}
