using UnityEngine;

public class Image : MonoBehaviour
{
    /// <summary>
    /// Bilinear resize. Source texels are sampled at x*(oldWidth-1)/width. For example, 100→50
    /// gives a step of 1.98, and x=49 reads columns 97 and 98. The step keeps the +1 neighbour
    /// inside the row.
    /// </summary>
    public static Texture2D scaleTexture (Texture2D oldTexture, int width, int height) {
        Color[] oldpixels = oldTexture.GetPixels ();
        Color[] newPixels = new Color[width * height];

        float xr = 1f / ((float)width / (float)(oldTexture.width - 1));
        float yr = 1f / ((float)height / (float)(oldTexture.height - 1));

        int oldTextureWidth = oldTexture.width;
        int width2 = width;
        for (int y = 0; y < height; y++) {
            int num = Mathf.FloorToInt ((float)y * yr);
            int num2 = num * oldTextureWidth;
            int num3 = (num + 1) * oldTextureWidth;
            int num4 = y * width2;
            for (int x = 0; x < width2; x++) {
                int num5 = Mathf.FloorToInt ((float)x * xr);
                float v = (float)x * xr - (float)num5;
                newPixels[num4 + x] = colorLerpUnclamped (colorLerpUnclamped (oldpixels[num2 + num5], oldpixels[num2 + num5 + 1], v), colorLerpUnclamped (oldpixels[num3 + num5], oldpixels[num3 + num5 + 1], v), (float)y * yr - (float)num);
            }
        }

        Texture2D newTexture = new Texture2D (width, height);
        newTexture.SetPixels (newPixels);
        newTexture.Apply ();
        return newTexture;
    }

    /// <summary>
    /// The blend factor is not clamped, but scaleTexture always passes a value in [0,1).
    /// </summary>
    private static Color colorLerpUnclamped (Color color1, Color color2, float v) {
        return new Color (color1.r + (color2.r - color1.r) * v, color1.g + (color2.g - color1.g) * v, color1.b + (color2.b - color1.b) * v, color1.a + (color2.a - color1.a) * v);
    }
}
