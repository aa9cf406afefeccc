using System.Linq;
using UnityEngine;

namespace OctaFight.Host
{
    /// <summary>
    /// What the scenes, prefabs and UI controller hold for replay and GIF (J15): the arena's main camera upscales the low-def
    /// camera's texture, which the ReplayRecorder records; RoundEnd stops the recording and plays the replay back (ReplayPlayer),
    /// InputNext stops it early, ShareInput saves the GIF (AnimationSaveGif starts GifGen.exe).
    /// </summary>
    public static class Replay
    {
        public const int Width = 64;
        public const int Height = 36;

        /// <summary>The game's replay statics as at launch (Boot): the recorder's shared frame wait and the GIF flag.</summary>
        public static void Reset()
        {
            Prefabs.Set(typeof(ReplayRecorder), "_frameDuration", null);
            AnimationSaveGif.GifCreated = false;
        }

        /// <summary>Hung off RoundEnd: past its end it waits for the replay, the share (SaveGif) or the skip (StopReplay).</summary>
        public static void AddStates(RuntimeAnimatorController controller, HostAssets assets, AnimatorStateDef menu)
        {
            controller.AddBool("Replay").AddBool("GifSaved");
            AnimatorStateDef roundEnd = controller.States.First(s => s.Name == "RoundEnd");
            AnimatorStateDef nextRound = controller.States.First(s => s.Name == "NextRound");
            roundEnd.AddBehaviour(Build.Behaviour<AnimationResetInputTrigger>())
                .AddBehaviour(Build.Behaviour<WaitInput>(b => b.InputToReceive = UIInput.ShareInput))
                .AddBehaviour(Build.Behaviour<AnimationStopReplayRecording>())
                .AddBehaviour(Build.Behaviour<AnimationStartReplay>());
            roundEnd.Transitions.First(t => t.Destination == nextRound).AddCondition(AnimatorCondition.IfNot("Replay"));
            AnimatorStateDef saveGif = controller.AddState("SaveGif", 1f, true, Build.Behaviour<AnimationSaveGif>(b => b.ParameterToSetOnceDone = "GifSaved"));
            AnimatorStateDef stopReplay = controller.AddState("StopReplay", 1f, true, Build.Behaviour<AnimationStopReplay>());
            controller.AddTransition(roundEnd, saveGif, 1f, AnimatorCondition.If(nameof(UIInput.ShareInput)));
            controller.AddTransition(roundEnd, stopReplay, 1f, AnimatorCondition.If(nameof(UIInput.InputNext)));
            controller.AddTransition(saveGif, nextRound, AnimatorCondition.IfNot("Replay"));
            controller.AddTransition(stopReplay, nextRound, AnimatorCondition.IfNot("Replay"));
        }

        /// <summary>Main camera (CameraUpscaler) with its low-def child camera, the recorder and the player.</summary>
        public static void AddToArena(HostAssets assets)
        {
            var lowDef = new RenderTexture(Width, Height, 0);
            var main = new GameObject("Main Camera") { tag = "MainCamera" };
            Camera camera = main.AddComponent<Camera>();
            var upscaler = main.AddComponent<CameraUpscaler>();
            Prefabs.Set(upscaler, "_camera", camera);
            upscaler.CameraOutput = lowDef;
            var low = Build.Child<Camera>(main, "LowDef Camera");
            low.orthographic = true;
            low.targetTexture = lowDef;
            var recorder = new GameObject("Replay").AddComponent<ReplayRecorder>();
            recorder.Duration = 3f;
            recorder.FrameRate = 30f;
            recorder.Render = lowDef;
            var player = recorder.gameObject.AddComponent<ReplayPlayer>();
            player.ReplayRecorder = recorder;
            player.CameraUpscaler = upscaler;
            player.ReplayCamera = camera;
            player.Replay = new RenderTexture(Width, Height, 0);
            low.gameObject.AddComponent<ArenaRenderer>().Player = player;
        }

        /// <summary>The renderer's part: draws a mark per player and the frame number (pixel 0,0) into the low-def texture,
        /// and prints the frames played back.</summary>
        private sealed class ArenaRenderer : MonoBehaviour
        {
            public ReplayPlayer Player;
            private Camera _camera;
            private Texture2D _image;
            private Texture2D _stamp;
            private int _frame;
            private Color? _shown;
            private int _played;

            private void Awake()
            {
                _camera = GetComponent<Camera>();
                _image = new Texture2D(Width, Height, TextureFormat.RGB24, false);
                _stamp = new Texture2D(1, 1);
            }

            private void LateUpdate()
            {
                _camera.Render();
                if (Player.CameraUpscaler.CameraOutput == Player.Replay)
                {
                    Color stamp = Read(Player.Replay);
                    _played += stamp == _shown ? 0 : 1;
                    _shown = stamp;
                }
                else if (_played > 0)
                {
                    HostGame.Log($"replay: {_played} of {Player.ReplayRecorder.Frames.Count()} recorded frames played back");
                    _played = 0;
                    _shown = null;
                }
            }

            private Color Read(RenderTexture texture)
            {
                RenderTexture.active = texture;
                _stamp.ReadPixels(new Rect(0, 0, 1, 1), 0, 0);
                return _stamp.GetPixel(0, 0);
            }

            private void OnRenderImage(RenderTexture source, RenderTexture destination)
            {
                RenderTexture.active = source;
                _image.ReadPixels(new Rect(0, 0, Width, Height), 0, 0);
                float unitsX = _camera.orthographicSize * 2f * _camera.aspect;
                foreach (PlayerController p in PlayerManager.IngamePlayers.Where(p => !p.IsDead))
                {
                    Vector3 v = p.transform.position - transform.position;
                    int x = (int)((v.x / unitsX + 0.5f) * Width);
                    int y = (int)((v.y / (_camera.orthographicSize * 2f) + 0.5f) * Height);
                    _image.SetPixels(Mathf.Clamp(x, 0, Width - 2), Mathf.Clamp(y, 0, Height - 2), 2, 2, Enumerable.Repeat(p.Color, 4).ToArray());
                }
                _frame++;
                _image.SetPixel(0, 0, new Color(_frame % 256 / 255f, _frame / 256 % 256 / 255f, 0f));
                Graphics.Blit(_image, destination);
            }
        }
    }
}
