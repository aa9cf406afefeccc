// Small replacement for the outside program GifGen.exe: the game (AnimationSaveGif) writes the replay frames as
// tmp1.png, tmp2.png, ... into <temp>/OctaFight and starts "GifGen.exe"; this turns them into one looping animated GIF
// in <Documents>/OctaFight Gifs, using the SixLabors.ImageSharp package. Not the original program's code.
// Exit code: 0 = GIF written, 1 = no frame found.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;

namespace GifGen
{
    internal static class Program
    {
        private static int Main()
        {
            var delay = 4;
            var input = Path.Combine(Path.GetTempPath(), "OctaFight");
            var output = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "OctaFight Gifs");

            var frames = new List<string>();
            for (var n = 1; File.Exists(Path.Combine(input, $"tmp{n}.png")); n++)
            {
                frames.Add(Path.Combine(input, $"tmp{n}.png"));
            }
            if (frames.Count == 0)
            {
                Console.Error.WriteLine($"GifGen: no frame (tmp1.png) in {input}");
                return 1;
            }

            Directory.CreateDirectory(output);
            var stamp = DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
            var path = Path.GetFullPath(Path.Combine(output, $"OctaFight_{stamp}.gif"));
            for (var k = 2; File.Exists(path); k++)
            {
                path = Path.GetFullPath(Path.Combine(output, $"OctaFight_{stamp}_{k}.gif"));
            }

            using (var gif = Image.Load<Rgba32>(frames[0]))
            {
                gif.Metadata.GetGifMetadata().RepeatCount = 0;
                gif.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = delay;
                for (var f = 1; f < frames.Count; f++)
                {
                    using var image = Image.Load<Rgba32>(frames[f]);
                    var frame = gif.Frames.AddFrame(image.Frames.RootFrame);
                    frame.Metadata.GetGifMetadata().FrameDelay = delay;
                }
                gif.SaveAsGif(path);
            }

            foreach (var frame in frames)
            {
                File.Delete(frame);
            }
            Console.WriteLine(path);
            return 0;
        }
    }
}
