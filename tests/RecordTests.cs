/*
 * Checks the WeatherDataObject record API: InitWeatherData fills the 116-byte record with missing
 * markers, the setters check ranges and pack several values into shared bytes, and the getters and
 * string functions read them back. Fresh hands each test an initialised copy. Tests that change
 * the unit global dbq restore it in finally, since later tests read it.
 */
using Xunit;
using static Module1;
using static WatchLinkWeatLinkService.Module1;

public unsafe class RecordTests
{
	/// <summary>
	/// The record is initialised in place and then returned by value.
	/// </summary>
	static WeatherDataObject Fresh()
	{
		WeatherDataObject w;
		InitWeatherData(&w);
		return w;
	}

	static string Text(sbyte* s) => new string(s);

	// Job 4: a record is reset, filled through its setters and read back as text.
	[Fact]
	public void RecordIsFilledAndShown()
	{
		var saved = dbq;
		try
		{
			dbq = 0;
			var w = Fresh();
			var r = (DataRecordObject*)&w;
			Assert.False(HasValidTime(&w));
			Assert.True(SetRecordTime(&w, 630));
			Assert.True(HasValidTime(&w));
			Assert.Equal(630, w.wRecordDate.Time);
			DateTime day;
			ConstructDateTime(&day, 3, 5, 2024);
			// SetRecordDate copies the date but keeps the record's own time, 630, and marks the
			// date valid.
			day.Time = 99;
			Assert.True(SetRecordDate(r, &day));
			Assert.Equal("3/5/2024 1 630", $"{w.wRecordDate.wMonth}/{w.wRecordDate.wDay}/{w.wRecordDate.wYear} {w.wRecordDate.bValid} {w.wRecordDate.Time}");
			sbyte* s = stackalloc sbyte[32];
			Assert.Equal("03/05/24", Text(GetRecordDateString(r, s)));
			SetET(&w, 0.118f, true);
			Assert.Equal("0.118", Text(GetETString(&w, s)));
			w.extraValues1[1] = 25;
			w.extraValues2[3] = 7;
			Assert.Equal("25", Text(GetSoilString(&w, WeatherDataID.WEATHER_ID_SOIL_MOISTURE_2_CODE, s)));
			Assert.Equal("---", Text(GetSoilString(&w, WeatherDataID.WEATHER_ID_SOIL_MOISTURE_1_CODE, s)));
			Assert.Equal("7", Text(GetLeafString(&w, WeatherDataID.WEATHER_ID_LEAF_WETNESS_4_CODE, s)));
			Assert.Equal("---", Text(GetLeafString(&w, WeatherDataID.WEATHER_ID_LEAF_WETNESS_3_CODE, s)));
			// 0.3 is beyond the range a byte of thousandths can hold, so it is stored as the 255
			// marker and shows "---".
			SetET(&w, 0.3f, true);
			Assert.Equal("---", Text(GetETString(&w, s)));
		}
		finally { dbq = saved; }
	}

	[Fact]
	public void InitSetsEveryStoredByteToItsMissingMarker()
	{
		WeatherDataObject w;
		byte* p = (byte*)&w;
		// The 0x55 fill shows which bytes InitWeatherData leaves alone: 0..27 keep it.
		for (int i = 0; i < 116; i++) p[i] = 0x55;
		InitWeatherData(&w);
		var e = new byte[116];
		for (int i = 0; i < 116; i++) e[i] = i < 28 ? (byte)0x55 : (byte)0xFF;
		e[28] = 1;
		e[29] = e[30] = e[31] = e[48] = e[49] = e[58] = e[59] = 0;
		// These offsets hold 16-bit fields set to 0x8000 (-32768), stored low byte first as 00 80.
		foreach (int o in new[] { 32, 34, 36, 38, 40, 42, 44, 46, 50, 52, 54, 60, 62, 68, 84, 86, 88, 90, 92, 94 })
		{
			e[o] = 0;
			e[o + 1] = 0x80;
		}
		for (int i = 0; i < 116; i++) Assert.True(e[i] == p[i], $"byte {i}: {p[i]}");
	}

	[Fact]
	public void TimePeriodAndFlagsKeepTheirRangesAndBits()
	{
		var w = Fresh();
		// The accepted time range is 1..1440, and a rejected set leaves the time at -32768.
		Assert.False(SetRecordTime(&w, 0));
		Assert.False(SetRecordTime(&w, 1441));
		Assert.Equal(-32768, GetRecordTime(&w));
		Assert.True(SetRecordTime(&w, 1440));
		Assert.Equal(1440, GetRecordTime(&w));
		w.arcType = 2;
		// arcType 2 makes the time invalid even though one is set.
		Assert.False(HasValidTime(&w));
		Assert.False(SetArchivePeriod(&w, 0));
		Assert.False(SetArchivePeriod(&w, 256));
		Assert.Equal(0, GetArchivePeriod(&w));
		Assert.True(SetArchivePeriod(&w, 255));
		Assert.Equal(255, GetArchivePeriod(&w));
		// Icon bits 0-3, edit bit 4, mark bit 5 of one byte.
		Assert.True(SetIcon(&w, 9));
		SetEditStatus(&w, 1);
		SetMarkFlag(&w);
		Assert.Equal("9 1 True", $"{GetIcon(&w)} {GetEditStatus(&w)} {IsMarked(&w)}");
		ClearMarkFlag(&w);
		Assert.Equal("9 1 False", $"{GetIcon(&w)} {GetEditStatus(&w)} {IsMarked(&w)}");
		SetMarkFlag(&w);
		SetEditStatus(&w, 0);
		Assert.Equal("9 0 True", $"{GetIcon(&w)} {GetEditStatus(&w)} {IsMarked(&w)}");
		Assert.False(SetIcon(&w, 16));
		Assert.False(SetIcon(&w, -1));
		SetEditStatus(&w, 1);
		Assert.True(SetIcon(&w, 4));
		Assert.Equal("4 1 True", $"{GetIcon(&w)} {GetEditStatus(&w)} {IsMarked(&w)}");
		// Transmitter id bits 0-2 share a byte with the ET sign (bit 4).
		SetET(&w, -0.1f, true);
		Assert.True(SetTransmitterId(&w, 5));
		Assert.False(SetTransmitterId(&w, 8));
		Assert.False(SetTransmitterId(&w, -1));
		Assert.Equal(5, GetTransmitterId(&w));
		Assert.True(SetTransmitterId(&w, 2));
		Assert.Equal(2, GetTransmitterId(&w));
		// Setting the transmitter id leaves the ET sign bit intact, so -0.1 comes back.
		Assert.Equal(-0.1f, GetET(&w, true));
		// Record type (fas/fat) is the byte at 28.
		var r = (DataRecordObject*)&w;
		// Record types 0..3 are accepted; 4 and -1 are refused.
		Assert.True(fat(r, 3));
		Assert.False(fat(r, 4));
		Assert.False(fat(r, -1));
		Assert.Equal(3, fas(r));
		Assert.Equal(3, w.arcType);
		var heap = (WeatherDataObject*)malloc(116);
		Assert.True(eyr(heap, 0) == heap);
		Assert.True(eyr(heap, 1) == heap);
	}

	[Fact]
	public void WindSamplesGiveReceptionPercent()
	{
		var w = Fresh();
		// -5 is accepted but reads back as the missing marker, so the reception percent is missing
		// too.
		Assert.True(SetWindSamples(&w, -5));
		Assert.Equal(-32768, GetWindSamples(&w));
		Assert.Equal(-32768f, GetReceptionPercent(&w));
		// 30 minutes, id 0: 1800 / 2.5 - (int)(1800 / 50 + 0.5) = 720 - 36.
		SetArchivePeriod(&w, 30);
		Assert.Equal(684, GetExpectedWindSamples(&w));
		SetWindSamples(&w, 600);
		Assert.Equal(600, GetWindSamples(&w));
		Assert.Equal(600 * 100.0 / 684, GetReceptionPercent(&w), 4);
		SetWindSamples(&w, 700);
		// 700 samples against 684 expected is capped at 100 %.
		Assert.Equal(100f, GetReceptionPercent(&w));
		// id 7: 1800 / 2.9375 - (int)(1800 / 58.75 + 0.5) = 612.77 - 31.
		SetTransmitterId(&w, 7);
		Assert.Equal(581, GetExpectedWindSamples(&w));
		w.arcPer = 0;
		Assert.Equal(0, GetExpectedWindSamples(&w));
		// With no archive period the expected count is 0, and the percent is 0 instead of a
		// division by zero.
		Assert.Equal(0f, GetReceptionPercent(&w));
	}

	[Fact]
	public void EtKeepsSignAndRangeAndRainCodeGivesType()
	{
		var saved = dbq;
		try
		{
			var w = Fresh();
			Assert.Equal(-32768f, GetET(&w, true));
			dbq = 0;
			SetET(&w, -0.118f, false);
			// The magnitude goes to bET and the sign to bit 16 of bTxFlags.
			Assert.Equal("118 16", $"{w.bET} {w.bTxFlags & 16}");
			Assert.Equal(-0.118f, GetET(&w, false), 5);
			SetET(&w, -0.254f, true);
			Assert.Equal(254, w.bET);
			SetET(&w, -0.255f, true);
			// -0.255 would need 255, the missing marker, so the value reads back as missing.
			Assert.Equal(-32768f, GetET(&w, true));
			SetET(&w, 0.254f, true);
			Assert.Equal("254 0", $"{w.bET} {w.bTxFlags & 16}");
			SetET(&w, 0.2545f, true);
			Assert.Equal(255, w.bET);
			// Millimetres are stored as thousandths of an inch: 3.0 mm -> 0.1181 in -> 118.
			dbq = 1;
			SetET(&w, 3.0f, false);
			Assert.Equal(118, w.bET);
			Assert.Equal(118 * 25.4 / 1000, GetET(&w, false), 4);
			Assert.Equal(0.118f, GetET(&w, true), 5);
			SetET(&w, 3.0f, true);
			// With the flag true the value counts as inches, so 3.0 is far out of range and
			// becomes 255.
			Assert.Equal(255, w.bET);
			SetET(&w, -3.0f, false);
			// -3.0 mm is stored as -118 thousandths of an inch, giving -118 × 0.0254 = -2.9972.
			Assert.Equal(-2.9972f, GetET(&w, false), 4);
			w.hourlyRain = 4221;
			Assert.Equal(1, GetRainCode(&w));
			w.hourlyRain = -32768;
			Assert.Equal(0, GetRainCode(&w));
		}
		finally { dbq = saved; }
	}
}
