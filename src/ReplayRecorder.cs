/*
 * Keeps the most recent Duration seconds of the Render texture as a rolling set of frames. Awake
 * sizes a pool of Duration × FrameRate CPU textures and subscribes StartRecording to
 * PartyManager.RoundStarts. While recording is on, the Record coroutine copies Render into the
 * next pooled texture each interval and pushes it into the capped queue that the players read
 * through Frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ReplayRecorder : MonoBehaviour
{
    public static ReplayRecorder Instance;

    [Range(0f, 60f)]
    [Tooltip("In seconds")]
    public float Duration;
    public float FrameRate = 60;

    public RenderTexture Render;
    private Queue<Texture2D> _frames;
    public IEnumerable<Texture2D> Frames => _frames;

    private int _framesCapacity;
    /// <summary>
    /// Static, so the first instance's FrameRate sets the capture interval for all instances.
    /// </summary>
    private static WaitForUnscaledSeconds _frameDuration;

    private void Start()
    {

    }

    [ContextMenu("StartRecording")]
    public void StartRecording()
    {
        _recording = true;

        // When the component is disabled, only the flag is set and no capture loop is started
        // here.
        if (enabled)
        {
            StartCoroutine(Record());
        }
    }

    [ContextMenu("StopRecording")]
    public void StopRecording()
    {
        _recording = false;
    }

    [ContextMenu("Clear")]
    public void Clear()
    {
        _frames.Clear();
    }

    private void Awake()
    {
        Instance = this;
        PartyManager.RoundStarts += StartRecording;
        // For example, a Duration of 10 and a FrameRate of 60 give 600 frames; any fraction is
        // truncated by the cast.
        _framesCapacity = (int)(Duration * FrameRate);

        _frames = new Queue<Texture2D>(_framesCapacity);

        _rectReadPicture = new Rect(0, 0, Render.width, Render.height);
        _textures = EnumerableExtensions.Repeat(() => new Texture2D(Render.width, Render.height, TextureFormat.RGB24, false, true) { filterMode = FilterMode.Point }, _framesCapacity).ToArray();
        if (_frameDuration == null)
        {
            _frameDuration = new WaitForUnscaledSeconds(1f / FrameRate);
        }
    }

    private void OnDestroy()
    {
        PartyManager.RoundStarts -= StartRecording;
    }

    private bool _recording;

    private IEnumerator Record()
    {
        // Runs for as long as the coroutine lives; StopRecording only pauses capture and does not
        // end this loop.
        while (true)
        {
            if (_recording)
            {
                var texture = ReadRenderTexture();
                _frames.EnqueueAndDequeueIfNeeded(texture, _framesCapacity);
            }
            yield return _frameDuration;
        }
    }

    private Rect _rectReadPicture;
    private Texture2D[] _textures;
    private Texture2D ReadRenderTexture()
    {
        Texture2D texture = GetTexture();

        RenderTexture lastActive = RenderTexture.active;

        // ReadPixels reads from the active render texture, so Render is made active and the
        // previous one is restored afterwards; Apply uploads the pixels so the texture can be
        // drawn.
        RenderTexture.active = Render;
        texture.ReadPixels(_rectReadPicture, 0, 0);
        texture.Apply();

        RenderTexture.active = lastActive;

        return texture;
    }

    private Texture2D GetTexture()
    {
        // Cycles through the pool, so a texture is overwritten after _framesCapacity more
        // captures, which matches the limit passed to the queue.
        var texture = _textures[_index++];
        if (_index == _textures.Length)
        {
            _index = 0;
        }

        return texture;
    }

    private int _index;
}
