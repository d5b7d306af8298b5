using System;
using System.Drawing;
using System.Globalization;
using System.Threading;

namespace EvbeDex.Common.Utilities
{
    /// <summary>
    /// Colours of calendars and the text written over them ("#RRGGBB" strings).
    /// </summary>
    public static class ColorFunctions
    {
        private const string DarkText = "#333333";
        private const string LightText = "#FFFFFF";
        private const float DefaultThreshold = 0.43f;

        private static readonly string[] Palette =
        {
            "#3A87AD", "#E6645C", "#5CB85C", "#F0AD4E", "#8E6BBF", "#2FA4A9",
            "#D9534F", "#7A9A01", "#E377C2", "#A0522D", "#1F77B4", "#FF7F0E"
        };

        private static int next = -1;

        /// <summary>
        /// The palette's colours in turn, one per call, starting again after the last.
        /// </summary>
        public static string NextColor
        {
            get
            {
                int i = Interlocked.Increment(ref next) & int.MaxValue;
                return Palette[i % Palette.Length];
            }
        }

        /// <summary>
        /// True when the colour's relative brightness (0 black to 1 white) is below the threshold;
        /// a colour that cannot be read counts as light.
        /// </summary>
        public static bool IsDarkBackground(string color, float threshold = DefaultThreshold)
        {
            Color c;
            return TryParse(color, out c) && (0.299 * c.R + 0.587 * c.G + 0.114 * c.B) / 255.0 < threshold;
        }

        /// <summary>
        /// The text colour to write over a background: the light one over a dark background, else
        /// the dark one.
        /// </summary>
        public static string CalculateForeground(string backgroundColor, string darkColor, string lightColor, float threshold)
        {
            return IsDarkBackground(backgroundColor, threshold) ? lightColor : darkColor;
        }

        public static string CalculateForeground(string backgroundColor)
        {
            return CalculateForeground(backgroundColor, DarkText, LightText, DefaultThreshold);
        }

        private static bool TryParse(string color, out Color result)
        {
            result = Color.Empty;
            if (string.IsNullOrEmpty(color))
                return false;
            string text = color.Trim();
            int rgb;
            if (text.StartsWith("#"))
            {
                text = text.Substring(1);
                if (text.Length == 3)
                    text = new string(new[] { text[0], text[0], text[1], text[1], text[2], text[2] });
                if (text.Length != 6 || !int.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                    return false;
                result = Color.FromArgb(rgb >> 16 & 0xFF, rgb >> 8 & 0xFF, rgb & 0xFF);
                return true;
            }
            result = Color.FromName(text);
            return result.IsKnownColor;
        }
    }
}
