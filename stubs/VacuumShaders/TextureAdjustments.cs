// Stands in for VacuumShaders Texture Adjustments: the hue/saturation/lightness adjustment in colorize mode with an
// optional alpha mask, rendered pixel by pixel from a source texture into a target one (adjustments applied in order).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VacuumShaders.TextureAdjustments
{
    public class Mask
    {
        public enum MASK_CHANNEL { ALPHA }
        public bool isEnabled;
        public Texture2D texture;
        public MASK_CHANNEL channel;
    }

    public abstract class AdjustmentBase
    {
        public Mask mask = new Mask();
        internal abstract Color Adjust(Color c);
    }

    // Colorize: the pixel keeps its lightness and takes the given hue and saturation, then the lightness is shifted.
    // hue in degrees (0..360), saturation 0..1, lightness -1..1 (-1 black, 0 unchanged, 1 white).
    public class Adjust_HueSaturateLightness : AdjustmentBase
    {
        public float hue, saturation, lightness;

        public Adjust_HueSaturateLightness(bool colorize) { } // the callers only use colorize, the one mode here

        internal override Color Adjust(Color c)
        {
            float l = (Math.Max(c.r, Math.Max(c.g, c.b)) + Math.Min(c.r, Math.Min(c.g, c.b))) / 2;
            l = lightness < 0 ? l * (1 + lightness) : l + (1 - l) * lightness;
            float q = l < 0.5f ? l * (1 + saturation) : l + saturation - l * saturation, p = 2 * l - q;
            float h = hue / 360f;
            return new Color(Channel(p, q, h + 1 / 3f), Channel(p, q, h), Channel(p, q, h - 1 / 3f), c.a);
        }

        static float Channel(float p, float q, float t)
        {
            t -= (float)Math.Floor(t);
            if (t < 1 / 6f) return p + (q - p) * 6 * t;
            if (t < 0.5f) return q;
            if (t < 2 / 3f) return p + (q - p) * (2 / 3f - t) * 6;
            return p;
        }
    }

    public static class TextureAdjustments
    {
        public static void RenderAll(Texture source, ref Texture2D target, AdjustmentBase adjustment)
        {
            RenderAll(source, ref target, new List<AdjustmentBase> { adjustment });
        }

        // The target takes the source's size. A masked adjustment changes a pixel by its mask's alpha there.
        public static void RenderAll(Texture source, ref Texture2D target, List<AdjustmentBase> adjustments)
        {
            Texture2D src = (Texture2D)source;
            int w = src.width, h = src.height;
            if (target == null || target.width != w || target.height != h) target = new Texture2D(w, h);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color c = src.GetPixel(x, y);
                    foreach (AdjustmentBase a in adjustments)
                    {
                        Texture2D m = a.mask.isEnabled ? a.mask.texture : null;
                        c = m == null ? a.Adjust(c) : Color.Lerp(c, a.Adjust(c), m.GetPixel(x * m.width / w, y * m.height / h).a);
                    }
                    target.SetPixel(x, y, c);
                }
            target.Apply();
        }
    }
}
