/*
 * Uses SkiaSharp to read an image's pixel size and to produce a rescaled JPEG copy. Both methods
 * run synchronously and wrap their result in a completed Task.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SkiaSharp;

namespace Acquisition.Helpers
{
    public static class PhotoResizerHelper
    {
        /// <summary>The image's "width" and "height" in pixels.</summary>
        public static Task<Dictionary<string, int>> Analyse(byte[] imageData)
        {
            using (var codec = SKCodec.Create(new MemoryStream(imageData)))
                return Task.FromResult(new Dictionary<string, int> { ["width"] = codec.Info.Width, ["height"] = codec.Info.Height });
        }

        /// <summary>A JPEG of the image shrunk to fit maxWidth by maxHeight, aspect kept, also written to path.</summary>
        public static Task<byte[]> Resize(byte[] imageData, float maxWidth, float maxHeight, string path)
        {
            using (var original = SKBitmap.Decode(imageData))
            {
                // The smaller ratio keeps both sides within bounds: 4000x3000 into 1600x1600 gives
                // 0.4, so 1600x1200. A ratio above 1 enlarges a small image.
                var ratio = Math.Min(maxWidth / original.Width, maxHeight / original.Height);
                // Each side is rounded and kept at 1 pixel or more, so a very thin image still
                // gets a valid size.
                var info = new SKImageInfo(Math.Max(1, (int)Math.Round(original.Width * ratio)), Math.Max(1, (int)Math.Round(original.Height * ratio)));
                using (var resized = original.Resize(info, new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear)))
                using (var data = resized.Encode(SKEncodedImageFormat.Jpeg, 90))
                {
                    var bytes = data.ToArray();
                    // The file at path is overwritten before the bytes are returned.
                    File.WriteAllBytes(path, bytes);
                    return Task.FromResult(bytes);
                }
            }
        }
    }
}
