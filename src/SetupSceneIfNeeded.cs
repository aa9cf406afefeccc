/*
 * Scene bootstrap that makes sure the GameManagers exist on Awake. On application quit it saves
 * play time, profiles and all save data once, then opens the GIF export folder if a GIF was made.
 */
using System.Diagnostics;
using MyBox;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SetupSceneIfNeeded : MonoBehaviour
{
    /// <summary>
    /// Static guard that limits SaveEverything to one run per process, even if it is called again.
    /// </summary>
    private static bool s_wasSave;
    
    [Help("Will instantiate the mandatory GameManagers if they are not already instantiated.\nYou need this script if you want to be able to start this scene directly (and to be able to play in it normally).", NonEditor.MessageType.Info)]
    [ConditionalField("GameManagers")]
    public GameManagers GameManagers;

    void Awake()
    {
        GameManagers.InstantiateIfNeeded(this);
    }

    private void OnApplicationQuit()
    {
        SaveEverything();
    }

    static void SaveEverything()
    {
        if(s_wasSave) return;
        s_wasSave = true;
        
        // Total play time is the stored time at start plus unscaled seconds since launch; for
        // example, 2 hours plus 1800 s gives 2.5 hours.
        StatsInfo.PlayTime = StatsInfo.PlayTimeAtStart.Add(System.TimeSpan.FromSeconds(Time.unscaledTime));

        foreach (var current in ProfileManager.Instance.Profiles)
        {
            if (current.StartPlayingUnscaleTime != 0)
            {
                current.UpdatePlayTime();
            }
        }
        
         SaveManager.SaveAll();
        
        if (AnimationSaveGif.GifCreated)
        { 
            var startInfo = new ProcessStartInfo
            {
                FileName = AnimationSaveGif.ExportPath + "\\",
                UseShellExecute = true,
                Verb = "open"
            };
            Process.Start(startInfo);
        }
    }
}
