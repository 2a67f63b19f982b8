using System;

internal partial class Module1
{
	/// <summary>
	/// Heat index in °F from °F and percent (the NWS procedure): Steadman's simple form, and where
	/// its mean with t reaches 80, the Rothfusz regression with its dry and humid adjustments.
	/// </summary>
	internal static float fcg(float t, float rh)
	{
		if (t == -32768f || rh == -32768f)
		{
			return -32768f;
		}
		double hi = 0.5 * (t + 61.0 + (t - 68.0) * 1.2 + rh * 0.094);
		if ((hi + t) / 2.0 < 80.0)
		{
			return (float)hi;
		}
		hi = -42.379 + 2.04901523 * t + 10.14333127 * rh - 0.22475541 * t * rh - 0.00683783 * t * t
			- 0.05481717 * rh * rh + 0.00122874 * t * t * rh + 0.00085282 * t * rh * rh - 0.00000199 * t * t * rh * rh;
		if (rh < 13.0 && t >= 80.0 && t <= 112.0)
		{
			hi -= (13.0 - rh) / 4.0 * Math.Sqrt((17.0 - Math.Abs(t - 95.0)) / 17.0);
		}
		else if (rh > 85.0 && t >= 80.0 && t <= 87.0)
		{
			hi += (rh - 85.0) / 10.0 * ((87.0 - t) / 5.0);
		}
		return (float)hi;
	}

	/// <summary>
	/// Wind chill in °F from °F and mph (the NWS 2001 formula), for t up to 50 and v above 3; t
	/// itself elsewhere.
	/// </summary>
	internal static float fcf(float t, float v)
	{
		if (t == -32768f || v == -32768f)
		{
			return -32768f;
		}
		if (t > 50.0 || v <= 3.0)
		{
			return t;
		}
		double v16 = Math.Pow(v, 0.16);
		return (float)(35.74 + 0.6215 * t - 35.75 * v16 + 0.4275 * t * v16);
	}

	/// <summary>
	/// The wind term of Steadman's apparent temperature, -0.70 °C per m/s, in °F per mph:
	/// -0.70 × 0.44704 × 1.8. v of 10 mph gives -5.63 °F.
	/// </summary>
	internal static float fch(float t, float v)
	{
		if (t == -32768f || v == -32768f)
		{
			return -32768f;
		}
		return (float)(-0.70 * 0.44704 * 1.8 * v);
	}

	/// <summary>
	/// Above 70 mph the wind term stays at its 70 mph value.
	/// </summary>
	internal static float fci(float t, float v)
	{
		if (t == -32768f || v == -32768f)
		{
			return -32768f;
		}
		return fch(t, 70f);
	}
}
