using UnityEngine;

/// <summary>
/// 图片缩放工具
/// </summary>
public static class TextureScale
{
    /// <summary>
    /// Resizes the texture in place to size, sampling the old pixels bilinearly.
    /// </summary>
    public static void Bilinear(Texture2D tex, Vector2 size)
    {
        int w = (int)size.x, h = (int)size.y;
        Color[] pixels = new Color[w * h];
        for (int y = 0; y < h; y++)
        {
            for (int x = 0; x < w; x++)
            {
                // Samples at the pixel centres, in the 0..1 coordinates GetPixelBilinear takes.
                pixels[y * w + x] = tex.GetPixelBilinear((x + 0.5f) / w, (y + 0.5f) / h);
            }
        }
        tex.Resize(w, h);
        tex.SetPixels(pixels);
        tex.Apply();
    }
}
