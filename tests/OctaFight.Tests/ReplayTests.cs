/*
 * These tests cover round replays. The recorder keeps a rolling buffer of frames, ReplayPlayer
 * shows them on the camera output, and MaterialReplayPlayer shows them through a material texture.
 * Sharing a replay at round end exports the played frames as a GIF. Frames are told apart by a
 * counter read from their first pixel.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using OctaFight.Host;
using UnityEngine;
using Xunit;

namespace OctaFight.Tests
{
    public class ReplayTests : HostTest
    {
        /// <summary>
        /// The counter is the red and green bytes of pixel (0, 0). For example, r = 3/255 and g =
        /// 1/255 give 3 + 256 = 259.
        /// </summary>
        private static int Stamp(Texture2D frame)
        {
            Color c = frame.GetPixel(0, 0);
            return Mathf.RoundToInt(c.r * 255f) + 256 * Mathf.RoundToInt(c.g * 255f);
        }

        [Fact]
        public void RoundEndPlaysTheRoundBackAndTheShareInputSavesItsFramesAsAGif()
        {
            var output = new StringWriter();
            // Output is captured to read the replay line that the host writes.
            HostGame.Output = output;
            PlayerController[] p = StartFight(new HostOptions { Bots = 2, Rounds = 3 });
            HostGame.RunUntil(() => false, 4f);
            // After 4 s of fight, a kill ends the round with a replay to play.
            p[1].Die(p[0]);
            HostGame.RunUntil(() => HostGame.UiState == "RoundEnd", 5f);
            // The time is taken before sharing so that only a GIF written afterwards is picked.
            DateTime shared = DateTime.UtcNow;
            HostGame.Script = new InputScript(new[] { "0 pad1 Share 1" });
            // RunUntil returns whether the predicate became true within 10 s.
            bool next = HostGame.RunUntil(() => HostGame.UiState == "Spawn", 10f);
            HostGame.Output = null;
            HostGame.Script = null;

            Assert.True(next, output.ToString());
            Match played = Regex.Match(output.ToString(), "replay: (\\d+) of (\\d+) recorded frames played back");
            // Every recorded frame must be played back, and there must be more than 30.
            Assert.True(played.Success && played.Groups[1].Value == played.Groups[2].Value && int.Parse(played.Groups[1].Value) > 30, output.ToString());
            // GifGen.exe deletes the frames once it has written the GIF
            SpinWait.SpinUntil(() => !File.Exists(Path.Combine(Path.GetTempPath(), "OctaFight", "tmp1.png")), 60000);
            // The newest GIF since the share is taken, and Last throws if none exists.
            string path = new DirectoryInfo(AnimationSaveGif.ExportPath).GetFiles("*.gif").Where(f => f.LastWriteTimeUtc >= shared).OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
            using (var image = SixLabors.ImageSharp.Image.Load(path))
            {
                Assert.Equal(int.Parse(played.Groups[1].Value), image.Frames.Count);
            }
            File.Delete(path);
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }

        [Fact]
        public void TheRecorderKeepsTheLastDurationTimesFrameRateFramesInOrder()
        {
            StartFight(new HostOptions { Bots = 2, Rounds = 3 });
            PlayerController.DeathDisabled = true;
            ReplayRecorder recorder = ReplayRecorder.Instance;
            HostGame.RunUntil(() => false, 1f);
            // One second at the recorder's rate gives about 30 frames, allowing one frame either
            // way.
            Assert.InRange(recorder.Frames.Count(), 29, 31);

            Time.timeScale = 0.5f;
            // At half time scale, 4 s fills the buffer, so it holds exactly Duration * FrameRate
            // frames.
            HostGame.RunUntil(() => false, 4f);
            int[] stamps = recorder.Frames.Select(Stamp).ToArray();
            Assert.Equal((int)(recorder.Duration * recorder.FrameRate), stamps.Length);
            // Counters must rise strictly from frame to frame, which proves the frames are kept in
            // order.
            Assert.True(stamps.Zip(stamps.Skip(1), (a, b) => b > a).All(x => x));
        }

        [Fact]
        public void AStoppedReplayCallsBackAndRestoresThePreviousTexture()
        {
            StartFight(new HostOptions { Bots = 2, Rounds = 3 });
            HostGame.RunUntil(() => false, 2f);
            // Recording stops so that the frames do not change during the replay.
            ReplayRecorder.Instance.StopRecording();
            ReplayPlayer player = ReplayPlayer.Instance;
            RenderTexture screen = player.CameraUpscaler.CameraOutput;
            var material = new Material(Shader.Find("Replay"));
            var previous = new Texture2D(1, 1);
            material.SetTexture("_BaseMap", previous);
            var go = new GameObject("MaterialReplay");
            // The object stays inactive until both fields are set. Unity defers Awake and OnEnable
            // of a component added to an inactive object until the object is activated.
            go.SetActive(false);
            var materialPlayer = go.AddComponent<MaterialReplayPlayer>();
            materialPlayer.ReplayRecorder = ReplayRecorder.Instance;
            materialPlayer.ReplayMaterial = material;
            go.SetActive(true);
            int ended = 0;

            player.StartReplay(() => ended++);
            materialPlayer.StartReplay(() => ended++);
            HostGame.RunUntil(() => false, 0.5f);
            Assert.Same(player.Replay, player.CameraUpscaler.CameraOutput);
            Assert.Contains(material.GetTexture("_BaseMap"), ReplayRecorder.Instance.Frames);
            player.StopReplay();
            materialPlayer.StopReplay();
            // The test waits at most 0.2 s for both stop callbacks to fire.
            HostGame.RunUntil(() => ended == 2, 0.2f);
            UnityEngine.Object.Destroy(go);

            Assert.Equal(2, ended);
            Assert.Same(screen, player.CameraUpscaler.CameraOutput);
            Assert.Same(previous, material.GetTexture("_BaseMap"));
            Assert.Equal(0, EngineRuntime.ExceptionCount);
        }
    }
}
