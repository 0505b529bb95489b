using System;
using System.Drawing;

namespace Dalrazo.Rf
{
    internal static class XceedColor
    {
        /// <summary>
        /// Blends two colours: proporcion 1 gives color, 0 gives otroColor.
        /// </summary>
        public static Color Mezclar(Color color, double proporcion, Color otroColor)
        {
            Func<int, int, int> mezcla = (a, b) => (int)Math.Round(a * proporcion + b * (1 - proporcion));
            return Color.FromArgb(mezcla(color.A, otroColor.A), mezcla(color.R, otroColor.R), mezcla(color.G, otroColor.G), mezcla(color.B, otroColor.B));
        }
    }
}
