using System.Collections;
using MyBox;
using UnityEngine;
using UnityEngine.SceneManagement;
using InControl;

/// <summary>
/// The base static/state/data holder in the game scope (struct waiting to be extracted)
/// </summary>
public class GameManagers : ScriptableObject
{
    /// <summary>
    /// Contains all required game objects, to be instantiated when the app starts.
    /// </summary>
    public GameObject[] Required;

    public GameObject UIManagerGo;

    public GameObject DeviceDispenserGo;

    public GameObject InControl;

    public GameObject InControlVibrations;

    public GlobalGameConfig GlobalGameConfig;

    public static UIManager UIManager;

    public TranslationManager TranslationManager;

    public static DeviceDispenser DeviceDispenser;

    private static int _loadedSceneCount;

    /// <summary>
    /// True only while exactly one scene load has been counted since the handler was attached; any
    /// further load makes it false for good.
    /// </summary>
    public static bool IsDebug => _loadedSceneCount == 1;

    // Used to determine if we are working with Scene Essentials/Debug or if we are working in Build mode (used for arena)
    // In Editor, the Scene Essentials is often opened with the GameScene scene (when arena is tested for instance), and this game manager must be inactive.
    private void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        _loadedSceneCount++;
    }

    /// <summary>
    /// UIManager is static, so this check is shared by every GameManagers asset and blocks a second
    /// instantiation.
    /// </summary>
    public bool ManagersAreInstantiated => UIManager != null;

    public void InstantiateIfNeeded(MonoBehaviour behaviour)
    {
        if (!ManagersAreInstantiated)
        {
            // Assigned before anything is instantiated, so objects created below can already reach
            // these instances.
            GlobalGameConfig.Instance = GlobalGameConfig;
            TranslationManager.Instance = TranslationManager;

            Required.Foreach(model => Instantiate(model));
            
            Instantiate(InControl);
            NativeInputDeviceManager.Instance.Update(1, Time.deltaTime);
            // Start with XInput off and vibrations locked; CheckControllers may switch both on
            // once XInput pads are counted.
            NativeInputDeviceManager.UsingXInput = false;
            SettingsManager.VibrationsLockedOff = true;

            if (SettingsManager.NoVibrationWhenLessThan4PlayersOnly)
            {
                behaviour.StartCoroutine(CheckControllers());
            }

            UIManager = Instantiate(UIManagerGo).GetComponent<UIManager>();
            // Fixed ViewID, so the UIManager on every client uses the same Photon view.
            UIManager.PhotonView.ViewID = 1;
            DeviceDispenser = Instantiate(DeviceDispenserGo).GetComponent<DeviceDispenser>();

            // Attached last, so scene loads before the first instantiation are not counted; the
            // guard above keeps it from being attached twice.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }
    }

    /// <summary>
    /// Waits frame by frame for a first XInput device and gives up once the active scene is no
    /// longer build index 0.
    /// </summary>
    private IEnumerator CheckControllers()
    {
        while (NativeInputDeviceManager.Instance.XInputDeviceCount == 0)
        {
            yield return null;
            if (SceneManager.GetActiveScene().buildIndex != 0) // MainMenu
            {
                yield break;
            }
        }

        // With one to three XInput devices, swaps to the vibration-enabled manager.
        if (NativeInputDeviceManager.Instance.XInputDeviceCount < 4)
        {
            BackToLessThan4XInputControllerConnected();
        }
    }

    public void MoreThan4XInputControllerConnected()
    {
        // Removing existing InControl manager
        DestroyImmediate(InControlManager.InstanceGameObject);

        // Adding InControl manager without vibrations
        Instantiate(InControl);

        // No vibration allowed 
        SettingsManager.VibrationsLockedOff = true;
        NativeInputDeviceManager.UsingXInput = false;
    }

    public void BackToLessThan4XInputControllerConnected()
    {
        // Removing existing InControl manager
        DestroyImmediate(InControlManager.InstanceGameObject);

        // Purge NativeInput
        NativeInputDeviceManager.Instance = null;

        // Adding InControl manager with vibrations
        Instantiate(InControlVibrations);

        // Vibrations allowed 
        SettingsManager.VibrationsLockedOff = false;
        NativeInputDeviceManager.UsingXInput = true;
    }
}
