/*
 * Converts between integer HSV and Unity Color. FromHsv builds a Color from a hue in degrees plus
 * saturation and value on 0 to 255. The extension methods read those three back from a Color's
 * channels scaled to 0 to 255. All the arithmetic is integer, so intermediate results are
 * truncated.
 */
using UnityEngine;

namespace UnityEngine
{
    /// <summary>
    /// HSVカラー変換
    /// </summary>
    public static class ColorHSV
    {
        /// <summary> HSVからRGBに変換 </summary>
        public static Color FromHsv(int h, int s, int v)
        {
            var ma = v;
            // mi is the lowest channel, and each 60-degree sector ramps one channel between mi and
            // ma. For example, h 30, s 255, v 255 gives mi 0 and G = 30 * 255 / 60 = 127, so the
            // colour is (1, 0.498, 0). A hue outside 0 to 359 falls into the last branch.
            var mi = v - s * v / 255;
            int R, G, B;
            if (h >= 0 && h < 60) { R = ma; G = ((h) * (ma - mi) / 60) + mi; B = mi; }
            else if (h >= 60 && h < 120) { R = ((120 - h) * (ma - mi) / 60) + mi; G = ma; B = mi; }
            else if (h >= 120 && h < 180) { R = mi; G = ma; B = ((h - 120) * (ma - mi) / 60) + mi; }
            else if (h >= 180 && h < 240) { R = mi; G = ((240 - h) * (ma - mi) / 60) + mi; B = ma; }
            else if (h >= 240 && h < 300) { R = ((h - 240) * (ma - mi) / 60) + mi; G = mi; B = ma; }
            else { R = ma; G = mi; B = ((360 - h) * (ma - mi) / 60) + mi; }
            var r = System.Convert.ToSingle(R) / 255f;
            var g = System.Convert.ToSingle(G) / 255f;
            var b = System.Convert.ToSingle(B) / 255f;
            return new Color(r, g, b);
        }
    }

    #region Extension
    
    /// <summary>
    /// カラー操作用の拡張メソッド群
    /// </summary>
    public static class ColorExtension
    {
        /// <summary> このカラーのHue(色相:0～359)を取得 </summary>
        public static int h( this Color c)
        {
            // Convert.ToInt32 rounds to the nearest integer with ties to even, e.g. 0.5 * 255 =
            // 127.5 becomes 128.
            int r = System.Convert.ToInt32(c.r * 255);
            int g = System.Convert.ToInt32(c.g * 255);
            int b = System.Convert.ToInt32(c.b * 255);
            int mi = Mathf.Min(new int[] { r, g, b });
            int ma = Mathf.Max(new int[] { r, g, b });
            // Grays, where all channels are equal, have no hue and return 0, which also avoids
            // division by zero.
            if (ma == mi) return 0;
            int H = 0;
            if (ma == r) { H = (60 * (g - b) / (ma - mi)); }
            else if (ma == g) { H = (60 * (b - r) / (ma - mi) + 120); }
            else if (ma == b) { H = (60 * (r - g) / (ma - mi) + 240); }
            // Negative results from the red branch wrap around. For example, r 255, g 0, b 128
            // gives 60 * -128 / 255 = -30 after truncation, then 330.
            while (H < 0) { H += 360; }
            return H;
        }
        /// <summary> このカラーのSaturation(彩度:0～255) </summary>
        public static int s( this Color c)
        {
            int r = System.Convert.ToInt32(c.r * 255);
            int g = System.Convert.ToInt32(c.g * 255);
            int b = System.Convert.ToInt32(c.b * 255);
            int mi = Mathf.Min(new int[] { r, g, b });
            int ma = Mathf.Max(new int[] { r, g, b });
            // Black returns 0 to avoid dividing by zero. Otherwise (max - min) / max is scaled to
            // 0 to 255, e.g. (255, 128, 0) gives 255.
            if (ma == 0) return 0;
            float MA = System.Convert.ToSingle(ma);
            float MI = System.Convert.ToSingle(mi);
            float ff = (MA - MI) / MA;
            return System.Convert.ToInt32(ff * 255);
        }
        /// <summary> このカラーのValue(明度:0～255) </summary>
        public static int v( this Color c)
        {
            int r = System.Convert.ToInt32(c.r * 255);
            int g = System.Convert.ToInt32(c.g * 255);
            int b = System.Convert.ToInt32(c.b * 255);
            return Mathf.Max(new int[] { r, g, b });
        }
        /// <summary> このカラーをHSVも含む人が見やすい形式の文字列に変換 </summary>
        public static string ToString2(this Color c)
        {
            // RGB is printed as the 0 to 1 floats, while HSV uses the integer scales.
            return string.Format("R={0}, G={1}, B={2}, H={3}, S={4}, V={5}", c.r, c.g, c.b, c.h(), c.s(), c.v());
        }
    }
    #endregion
}
