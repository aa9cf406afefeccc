/*
 * Plays a recorded replay through the camera upscaler. StartReplay saves
 * CameraUpscaler.CameraOutput, points it at the Replay render texture and starts a coroutine that
 * blits each recorded frame into that texture once per frame interval. When the frames run out, or
 * StopReplay's flag is seen after a wait, the saved output is restored and the callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IReplayPlayer
{
    public void StartReplay();
    public void StartReplay(Action replayEnded);
    public void StopReplay();
}

public class ReplayPlayer : MonoBehaviour, IReplayPlayer
{
    public ReplayRecorder ReplayRecorder;

    public CameraUpscaler CameraUpscaler;
    public Camera ReplayCamera;

    private bool _stopped = false;

    public RenderTexture Replay;
    /// <summary>
    /// Static and built on the first StartReplay from FrameRate, so every instance shares one
    /// interval.
    /// </summary>
    private static WaitForSeconds _frameDuration;
    private RenderTexture _prevRT;
    private void Awake()
    {
        Instance = this;
    }

    public void StartReplay()
    {
        StartReplay(()=>{});
    }

    public void StartReplay(Action replayEnded)
    {
        _stopped = false;

        _prevRT = this.CameraUpscaler.CameraOutput;
        this.CameraUpscaler.CameraOutput = Replay;

        if (_frameDuration == null)
        {
            _frameDuration = new WaitForSeconds(1f / ReplayRecorder.FrameRate);
        }

        StartCoroutine(ReplayRecord(replayEnded));
    }

    public void StopReplay()
    {
        _stopped = true;
    }

    IEnumerator ReplayRecord(Action replayEnded)
    {
        foreach (Texture2D record in ReplayRecorder.Frames)
        {
            // Blit copies the frame into Replay, scaling it if the two sizes differ.
            Graphics.Blit(record, Replay);

            yield return _frameDuration;

            if (_stopped)
            {
                break;
            }
        }

        this.CameraUpscaler.CameraOutput = _prevRT;

        replayEnded?.Invoke();
    }

    public static ReplayPlayer Instance;
}
