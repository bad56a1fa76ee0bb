/*
 * Resizes a texture on the CPU by bilinear sampling and returns a new texture of the requested
 * size.
 */
using UnityEngine;

public class Image : MonoBehaviour
{
    /// <summary>
    /// The source step per target pixel is (oldSize-1)/newSize, and four neighbours are blended.
    /// For example, 100 wide to 50 gives a step of 1.98, so x=49 reads columns 97 and 98 with
    /// weight 0.02. The floor stays at most oldSize-2, so the +1 neighbour stays in range.
    /// </summary>
    public static Texture2D scaleTexture (Texture2D oldTexture, int width, int height) {
        Color[] oldpixels = oldTexture.GetPixels ();
        Color[] newPixels = new Color[width * height];

        float xr = 1f / (width / (float)(oldTexture.width - 1));
        float yr = 1f / (height / (float)(oldTexture.height - 1));

        int oldTextureWidth = oldTexture.width;
        for (int y = 0; y < height; y++) {
            int srcY = Mathf.FloorToInt (y * yr);
            int srcRow = srcY * oldTextureWidth;
            int srcNextRow = (srcY + 1) * oldTextureWidth;
            int newRow = y * width;
            for (int x = 0; x < width; x++) {
                int srcX = Mathf.FloorToInt (x * xr);
                float v = x * xr - srcX;
                newPixels[newRow + x] = colorLerpUnclamped (colorLerpUnclamped (oldpixels[srcRow + srcX], oldpixels[srcRow + srcX + 1], v), colorLerpUnclamped (oldpixels[srcNextRow + srcX], oldpixels[srcNextRow + srcX + 1], v), y * yr - srcY);
            }
        }

        Texture2D newTexture = new Texture2D (width, height);
        newTexture.SetPixels (newPixels);
        newTexture.Apply ();
        return newTexture;
    }

    /// <summary>
    /// Blends every channel, alpha included, without clamping v.
    /// </summary>
    private static Color colorLerpUnclamped (Color color1, Color color2, float v) {
        return new Color (color1.r + (color2.r - color1.r) * v, color1.g + (color2.g - color1.g) * v, color1.b + (color2.b - color1.b) * v, color1.a + (color2.a - color1.a) * v);
    }
}
