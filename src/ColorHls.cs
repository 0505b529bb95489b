/*
 * Holds a colour as hue in degrees and lightness and saturation in 0–1, converting from and to
 * System.Drawing.Color with the HLS model. The Color constructor computes the three values and
 * stores them through the range-checking setters, and ToColor converts back to RGB. Alpha is not
 * kept, so ToColor returns an opaque colour.
 */
using System;

using System.Drawing;

namespace Dalrazo.Rf
{
    internal class ColorHls
	{
		private double	_hue;
		private double	_lightness;
		private double	_saturation;

		#region Propiedades

		public double Hue
		{
			get { return _hue; }
			set
			{
				if(value < 0 || value > 360) throw new ArgumentOutOfRangeException("Hue", value, "The hue must be a between 0 and 360.");

				// 360° is stored as 0 because both are the same hue.
				_hue = (value == 360) ? 0 : value;
			}
		}
		
		public double Lightness
		{
			get { return _lightness; }
			set
			{
				if(value < 0 || value > 1) throw new ArgumentOutOfRangeException("Lightness", value, "The lightness must be a between 0 and 1.");
				
				_lightness = value;
			}
		}

		public double Saturation
		{
			get { return _saturation; }
			set
			{
				if(value < 0 || value > 1) throw new ArgumentOutOfRangeException("Saturation", value, "The saturation must be a between 0 and 1.");
				
				_saturation = value;
			}
		}

		#endregion

		#region Constructores

		public ColorHls(Color color)
		{
			RGBToHLS(color);
		}

		public ColorHls(double hue, double lightness, double saturation)
		{
			Hue = hue;
			Lightness = lightness;
			Saturation = saturation;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Returns one channel from a piecewise hue ramp. It rises from n1 to n2 over 0–60°, stays
		/// at n2 until 180°, falls back to n1 by 240°, and is n1 beyond that. A single shift of one
		/// turn covers the ±120° offsets that HLSToRGB adds to hues in 0–360.
		/// </summary>
		private double GetColorValue(double n1, double n2, double hue)
		{
			// Normalize angle between 0 and 360 degrees
			if(hue > 360) hue -= 360;
			else if(hue < 0) hue += 360;

			// Case 1
			double result = n1;

			if(hue < 60) // Case 2
				return(n1 + (n2 - n1) * hue / 60);
			else if(hue < 180) // Case 3
				return(n2);
			else if(hue < 240) // Case 4
				result = n1 + (n2 - n1) * (240 - hue) / 60;

			return result;
		}
        
		public Color ToColor()
		{
			return HLSToRGB();
		}

		private Color HLSToRGB()
		{
			double m2;

			if(_lightness <= 0.5)
				m2 = _lightness * (1 + _saturation);
			else
				m2 = _lightness + _saturation - _lightness * _saturation;

			double red, green, blue;
			// m1 and m2 are the lowest and highest channel values. Lightness 0.5 with saturation 1
			// gives m2 = 1 and m1 = 0, the full range.
			double m1 = 2 * _lightness - m2;

			if(_saturation == 0) // Grey
				red = green = blue = _lightness;
			else
			{
				red = GetColorValue(m1, m2, _hue + 120);
				green = GetColorValue(m1, m2, _hue);
				blue = GetColorValue(m1, m2, _hue - 120);
			}

			// The casts truncate, so a 0.5-lightness grey gives 127.5, which becomes 127.
			return Color.FromArgb((int)(red * maxRGB), (int)(green * maxRGB), (int)(blue * maxRGB));
		}

		// Constants for RGB values
		const int maxRGB = 255;
		const int halfRGB = maxRGB / 2;

		/// <summary>
		/// Convert RGB to HLS
		/// </summary>
		/// <param name="color">Value of color to change from</param>
		private void RGBToHLS(Color color)
		{
			double red = color.R / (double)maxRGB;
			double green = color.G / (double)maxRGB;
			double blue = color.B / (double)maxRGB;
			
			double max = Math.Max(Math.Max(red, green), blue);
			double min = Math.Min(Math.Min(red, green), blue);

			double h = 0;
			double l = 0;
			double s = 0;
			// Lightness is the midpoint of the largest and smallest channel. For pure red (1,0,0),
			// that makes lightness 0.5, saturation 1/1 = 1 and hue (0 − 0)·60 = 0.
			l = (max + min) / 2;

			// Set Saturation
			if(max == min)
			{
				// Achromatic case, because r = g = b
				s = 0;
				h = 0;
			}
			else
			{
				// Chromatic case, because r != g != b

				// Set saturation
				if(l <= 0.5)
					s = (max - min) / (max + min);
				else
					s = (max - min) / (2 - max - min);

				// Set hue
				double Cr = max - min;

				// RGB are between 0 and 1 in this part
                if(red == max)
                    h = (green - blue) / Cr;
                else if(green == max)
                    h = 2 + (blue - red) / Cr;
                else if(blue == max)
                    h = 4 + (red - green) / Cr;
				
				// Convert in degrees
				h *= 60;

				// H is between 0 and 360
				if(h < 0) h += 360;
			}

			// Assigned through the properties, so the computed values pass the same range checks
			// as caller input.
			Hue = h;
			Saturation = s;
			Lightness = l;
		}

		#endregion
	}
}
