using System.Globalization;

internal partial class Module1
{
	/// <summary>
	/// Copies text into s as single bytes with a terminating zero.
	/// </summary>
	private static unsafe sbyte* CopyText(string text, sbyte* s)
	{
		for (int i = 0; i < text.Length; i++)
		{
			s[i] = (sbyte)text[i];
		}
		s[text.Length] = 0;
		return s;
	}

	internal static unsafe sbyte* drc(DateTime* date, sbyte* s)
	{
		return CopyText(string.Format(CultureInfo.InvariantCulture, "{0:00}/{1:00}/{2:00}", date->wMonth, date->wDay, date->wYear % 100), s);
	}

	internal static unsafe sbyte* fdc(short value, sbyte* s)
	{
		return CopyText(value == -32768 ? "---" : value.ToString(CultureInfo.InvariantCulture), s);
	}

	internal static unsafe sbyte* fcz(float value, sbyte* s, bool threeDecimals)
	{
		return CopyText(value == -32768f ? "---" : value.ToString(threeDecimals ? "0.000" : "0.0", CultureInfo.InvariantCulture), s);
	}

	/// <summary>
	/// Writes the unit of id under the unit selectors, at most manLen characters plus the
	/// terminating zero; an id without a unit writes an empty string.
	/// </summary>
	internal static unsafe sbyte* fcr(WeatherDataID id, sbyte* s, int manLen)
	{
		string unit;
		switch (id)
		{
		case WeatherDataID.WEATHER_ID_OUTSIDE_TEMP_CODE:
		case WeatherDataID.WEATHER_ID_INSIDE_TEMP_CODE:
		case WeatherDataID.WEATHER_ID_HEAT_INDEX_CODE:
		case WeatherDataID.WEATHER_ID_WIND_CHILL_CODE:
			unit = dbd == 1 ? "C" : "F";
			break;
		case WeatherDataID.WEATHER_ID_OUTSIDE_HUM_CODE:
		case WeatherDataID.WEATHER_ID_INSIDE_HUM_CODE:
			unit = "%";
			break;
		case WeatherDataID.WEATHER_ID_WIND_SPEED_CODE:
		case WeatherDataID.WEATHER_ID_WIND_GUST_SPEED_CODE:
			unit = dai == 1 ? "knots" : dai == 2 ? "km/h" : dai == 3 ? "m/s" : "mph";
			break;
		case WeatherDataID.WEATHER_ID_WIND_DIR_CODE:
			unit = "degrees";
			break;
		case WeatherDataID.WEATHER_ID_RAIN_CODE:
			unit = dbq == 1 ? "mm" : "in";
			break;
		case WeatherDataID.WEATHER_ID_RAIN_RATE_CODE:
			unit = dbq == 1 ? "mm/hr" : "in/hr";
			break;
		case WeatherDataID.WEATHER_ID_CORRECTED_BAR_CODE:
			unit = dbh == 1 ? "mm" : dbh == 2 ? "mb" : dbh == 3 ? "hPa" : "in";
			break;
		case WeatherDataID.WEATHER_ID_SOIL_MOISTURE_1_CODE:
		case WeatherDataID.WEATHER_ID_SOIL_MOISTURE_2_CODE:
		case WeatherDataID.WEATHER_ID_SOIL_MOISTURE_3_CODE:
		case WeatherDataID.WEATHER_ID_SOIL_MOISTURE_4_CODE:
			unit = "cb";
			break;
		default:
			unit = "";
			break;
		}
		if (unit.Length > manLen)
		{
			unit = unit.Substring(0, manLen);
		}
		return CopyText(unit, s);
	}

	/// <summary>
	/// Reads sensor (id - first) of a byte array of the record: 255, the byte InitWeatherData
	/// leaves, and an id outside the four sensors give -32768.
	/// </summary>
	private static unsafe float SensorByte(sbyte* values, WeatherDataID id, WeatherDataID first)
	{
		int sensor = id - first;
		if (sensor < 0 || sensor > 3 || (byte)values[sensor] == 255)
		{
			return -32768f;
		}
		return (byte)values[sensor];
	}

	/// <summary>
	/// Soil moisture (centibars) of sensors 1-4 is kept in extraValues1[0..3].
	/// </summary>
	internal static unsafe float ffu(WeatherDataObject* ptr, WeatherDataID id)
	{
		return SensorByte(ptr->extraValues1, id, WeatherDataID.WEATHER_ID_SOIL_MOISTURE_1_CODE);
	}

	/// <summary>
	/// Leaf wetness (0-15) of sensors 1-4 is kept in extraValues2[0..3].
	/// </summary>
	internal static unsafe float ffx(WeatherDataObject* ptr, WeatherDataID id)
	{
		return SensorByte(ptr->extraValues2, id, WeatherDataID.WEATHER_ID_LEAF_WETNESS_1_CODE);
	}
}
