/*
 * On state enter, sets a completion bool on the animator and grants an achievement, both before
 * any file work and whether or not export succeeds. If the export folder under Documents can be
 * created and listed, the recorded replay frames are written as numbered PNGs to a temporary
 * folder. GifGen.exe is then started and GifCreated is set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Export replay as a gif.
/// </summary>
public class AnimationSaveGif : StateMachineBehaviour
{
    public static bool GifCreated;
    /// <summary>
    /// Built once, when the class is first used, from the current user's Documents folder.
    /// </summary>
    public static readonly string ExportPath =
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "OctaFight Gifs");

    public string ParameterToSetOnceDone;
    public AnimationCurve GifDelayByFrameRate;

    public float GifFrameRate = 30f;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(ParameterToSetOnceDone, true);
        AchievementHelpers.SetAchievement(Achievement.GifMeFive);
        if (CanCreateGif())
        {
            SaveImages();
            GifCreated = true;
        }
    }

    /// <summary>
    /// Logs and returns false on an IO or access error, whether it occurs while creating the folder
    /// or while listing it.
    /// </summary>
    private static bool CanCreateGif()
    {
        if (!Directory.Exists(ExportPath))
        {
            try
            {
                Directory.CreateDirectory(ExportPath);
            }
            catch (IOException ioe)
            {
                LogHelpers.LogError($"Cannot create gif: {ioe.GetType()}: {ioe.Message}");
                return false;
            }
            catch (UnauthorizedAccessException ex)
            {
                // caught when the user does not have access to the Directory/Program Files
                LogHelpers.LogError($"Cannot create gif: {ex.GetType()}: {ex.Message}");
                return false;
            }
        }

        try
        {
            // The list of files is thrown away; the call only tests that the folder can be read.
            Directory.GetFiles(ExportPath);
        }
        catch (IOException ioe)
        {
            LogHelpers.LogError($"Cannot create gif: {ioe.GetType()}: {ioe.Message}");
            return false;
        }
        catch (UnauthorizedAccessException ex)
        {
            // caught when the user does not have access to the Directory/Program Files
            LogHelpers.LogError($"Cannot create gif: {ex.GetType()}: {ex.Message}");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns a temporary subfolder, creating it if needed, or logs a security, IO or access error
    /// and returns null.
    /// </summary>
    private static string GetTmpPath()
    {
        string tempPath;
        try
        {
            tempPath = Path.GetTempPath();
        }
        catch (SecurityException ex)
        {
            LogHelpers.LogError($"{ex.GetType()}: {ex.Message}");
            return null;
        }

        var textureFolder = Path.Combine(tempPath, "OctaFight");
        if (!Directory.Exists(textureFolder))
        {
            try
            {
                Directory.CreateDirectory(textureFolder);
            }
            catch (IOException ioe)
            {
                LogHelpers.LogError($"{ioe.GetType()}: {ioe.Message}");
                return null;
            }
            catch (UnauthorizedAccessException ex)
            {
                // caught when the user does not have access to the Directory/Program Files
                LogHelpers.LogError($"{ex.GetType()}: {ex.Message}");
                return null;
            }
        }

        return textureFolder;
    }

    private void SaveImages()
    {
        var textureFolder = GetTmpPath();

        var index = 1;
        var tasks = new List<Task>();
        // The step passed to OutOf is the recorder frame rate divided by GifFrameRate and
        // truncated. For example, 60 over 30 gives 2, and 50 over 30 gives 1.
        foreach (var tex in ReplayRecorder.Instance.Frames.OutOf((int) (ReplayRecorder.Instance.FrameRate / GifFrameRate)))
        {
            // PNG encoding runs here, on the calling thread; only the file writes are handed to
            // worker tasks.
            var textureBytes = tex.EncodeToPNG();
            // A fresh copy is made on each pass, so each task's lambda captures its own number
            // rather than the changing counter.
            var fileIndex = index;
            tasks.Add(Task.Factory.StartNew(() => File.WriteAllBytes(Filename(fileIndex), textureBytes)));
            index++;
        }

        // All writes finish before GifGen.exe starts, so the process finds every file, from
        // tmp1.png upward.
        Task.WaitAll(tasks.ToArray());
        tasks.Clear();
        Process.Start("GifGen.exe");

        String Filename(int fileIndex) => Path.Combine(textureFolder, $"tmp{fileIndex}.png");
    }
}
