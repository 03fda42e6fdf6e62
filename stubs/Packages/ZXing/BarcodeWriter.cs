// Stand-in for ZXing.Net's Unity build: the BarcodeWriter that renders to Color32[]. The served ZXing.Net package
// (0.16.11) encodes; this file only adds the Unity-shaped writer and its renderer.
using UnityEngine;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing
{
    /// <summary>A barcode writer whose Write gives the pixels of a Unity texture (Color32[], width * height).</summary>
    public class BarcodeWriter : BarcodeWriter<Color32[]>
    {
        public BarcodeWriter()
        {
            Renderer = new Unity.Color32Renderer();
        }
    }
}

namespace ZXing.Unity
{
    /// <summary>
    /// Dark modules black, the rest white; rows bottom first, as a Unity texture keeps them (row 0 is the bottom), so
    /// the code stands upright on the texture.
    /// </summary>
    public class Color32Renderer : IBarcodeRenderer<Color32[]>
    {
        public Color32 Foreground { get; set; } = new Color32(0, 0, 0, 255);
        public Color32 Background { get; set; } = new Color32(255, 255, 255, 255);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content) => Render(matrix, format, content, null);

        public Color32[] Render(BitMatrix matrix, BarcodeFormat format, string content, EncodingOptions options)
        {
            var width = matrix.Width;
            var height = matrix.Height;
            var pixels = new Color32[width * height];
            for (var y = 0; y < height; y++)
            {
                var row = (height - 1 - y) * width;
                for (var x = 0; x < width; x++)
                {
                    pixels[row + x] = matrix[x, y] ? Foreground : Background;
                }
            }
            return pixels;
        }
    }
}
