using UnityEngine;

namespace GarnoNo
{
    /// <summary>
    /// Helper class to create object that's equivalent to the RGB Color, and can be used interchangeably.
    /// </summary>
    public struct ColorHSV
    {
        /// <summary>
        /// Every channel is kept in 0..1, including hue.
        /// </summary>
        public float h, s, v;
        public float a;

        /// <summary>
        /// Construct a ColorHSV class object with floats, including alpha.
        /// </summary>
        /// <param name="h">Hue</param>
        /// <param name="s">Saturation</param>
        /// <param name="v">Value (Brightness)</param>
        /// <param name="a">Alpha</param>
        public ColorHSV(float h, float s, float v, float a)
        {
            this.h = Mathf.Clamp01(h);
            this.s = Mathf.Clamp01(s);
            this.v = Mathf.Clamp01(v);
            this.a = Mathf.Clamp01(a);
        }

        /// <summary>
        /// Construct a ColorHSV class object with floats.
        /// </summary>
        /// <param name="h">Hue</param>
        /// <param name="s">Saturation</param>
        /// <param name="v">Value (Brightness)</param>>
        public ColorHSV(float h, float s, float v)
        {
            this.h = Mathf.Clamp01(h);
            this.s = Mathf.Clamp01(s);
            this.v = Mathf.Clamp01(v);
            this.a = 1;
        }
        
        /// <summary>
        /// Construct a ColorHSV class object with integers, including alpha.
        /// </summary>
        /// <param name="h">Hue</param>
        /// <param name="s">Saturation</param>
        /// <param name="v">Value (Brightness)</param>
        /// <param name="a">Alpha</param>
        public ColorHSV(int h, int s, int v, int a)
        {
            // Integer channels are scaled from 0..255, hue included, so hue 128 becomes about
            // 0.502 of a full turn.
            this.h = Mathf.Clamp01(h / 255f);
            this.s = Mathf.Clamp01(s / 255f);
            this.v = Mathf.Clamp01(v / 255f);
            this.a = Mathf.Clamp01(a / 255f);
        }

        /// <summary>
        /// Construct a ColorHSV class object with integers, without alpha.
        /// </summary>
        /// <param name="h">Hue</param>
        /// <param name="s">Saturation</param>
        /// <param name="v">Value (Brightness)</param>
        public ColorHSV(int h, int s, int v)
        {
            this.h = Mathf.Clamp01(h / 255f);
            this.s = Mathf.Clamp01(s / 255f);
            this.v = Mathf.Clamp01(v / 255f);
            this.a = 1;
        }

        /// <summary>
        /// Construct a ColorHSV class object, from an RGB color state.
        /// </summary>
        /// <param name="c">RGB Color</param>
        public ColorHSV(Color c)
        {
            // RGBToHSV gives hue in 0..1, matching the other constructors.
            Color.RGBToHSV(c, out h, out s, out v);
            this.a = c.a;
        }

        /// <summary>
        /// Get a ColorHSV reference, as RGB Color.
        /// </summary>
        /// <returns>RGB Color</returns>
        public static implicit operator Color(ColorHSV c)
        {
            // HSVToRGB returns alpha 1, so alpha is copied over afterwards.
            Color rgb = Color.HSVToRGB(c.h, c.s, c.v);
            rgb.a = c.a;
            return rgb;
        }

        public static ColorHSV Lerp(ColorHSV c1, ColorHSV c2, float t)
        {
            // Shifts one hue by a full turn so the blend takes the shorter way round the hue
            // circle. From 0.9 to 0.1, c2 becomes 1.1, and the midpoint 1.0 wraps to 0.
            if (c1.h < c2.h)
            {
                if (c2.h - c1.h > c1.h + 1 - c2.h)
                    c1.h += 1;
            }
            else if (c1.h - c2.h > c2.h + 1 - c1.h)
            {
                c2.h += 1;
            }
            // Repeat brings the shifted hue back into 0..1.
            float h = Mathf.Repeat(Mathf.Lerp(c1.h, c2.h, t), 1);
            float s = Mathf.Lerp(c1.s, c2.s, t);
            float v = Mathf.Lerp(c1.v, c2.v, t);
            // Alpha is not blended, and the result is always opaque.
            return new ColorHSV(h, s, v);
        }

        public static ColorHSV Lerp(Color c1, Color c2, float t)
        {
            return Lerp(new ColorHSV(c1), new ColorHSV(c2), t);
        }
    }
}
