/*
 * Plays a recorded replay by swapping frames into one texture slot of a material. StartReplay
 * launches a coroutine that saves the slot's current texture, shows each frame from
 * ReplayRecorder.Frames for one frame interval, then restores the saved texture and invokes the
 * callback. StopReplay only raises a flag that the coroutine checks after each wait.
 */
using System;
using System.Collections;
using UnityEngine;

public class MaterialReplayPlayer : MonoBehaviour, IReplayPlayer
{
    public ReplayRecorder ReplayRecorder;
    public Material ReplayMaterial;
    public string TextureName = "_BaseMap";

    private int TextureId;
    private bool _stopped;
    /// <summary>
    /// Static, so it is built from the first StartReplay's FrameRate and shared by all instances;
    /// at 60 fps each wait is about 0.0167 s of scaled time.
    /// </summary>
    private static WaitForSeconds _frameDuration;
    private Texture _prevRT;
    private void Awake()
    {
        TextureId = Shader.PropertyToID(TextureName);
        Instance = this;
    }

    public void StartReplay()
    {
        StartReplay(() => { });
    }

    public void StartReplay(Action replayEnded)
    {
        _stopped = false;

        if (_frameDuration == null)
        {
            _frameDuration = new WaitForSeconds(1f / ReplayRecorder.FrameRate);
        }

        StartCoroutine(DisplayRecordedReplay(replayEnded));
    }

    public void StopReplay()
    {
        _stopped = true;
    }

    IEnumerator DisplayRecordedReplay(Action replayEnded)
    {
        _prevRT = ReplayMaterial.GetTexture(TextureId);

        foreach (Texture2D record in ReplayRecorder.Frames)
        {
            ReplayMaterial.SetTexture(TextureId, record);

            yield return _frameDuration;

            // Checked after the wait, so a stopped replay still shows its current frame for up to
            // one interval before the texture is restored.
            if (_stopped)
            {
                break;
            }
        }

        ReplayMaterial.SetTexture(TextureId, _prevRT);
        _prevRT = null;

        replayEnded?.Invoke();
    }

    private void OnDestroy()
    {
        // _prevRT is non-null only during a replay, so destroying the object mid-replay still puts
        // the saved texture back.
        if (_prevRT == null)
        {
            //We don't need anymore to reset the Replay Material
            return;
        }
        ReplayMaterial.SetTexture(TextureId, _prevRT);
    }

    public static MaterialReplayPlayer Instance;

}
