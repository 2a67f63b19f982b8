/*
 * Checks the library's own computations and data structures by working on their unmanaged layouts
 * directly: weather indices, record text, daily summaries, plot data lists and variables, local
 * time with daylight saving, the daylight-hours dialog procedure, plot spans and the equation of
 * time. Most tests take zeroed C-runtime blocks from Block, write fields at byte offsets, call a
 * routine and read offsets back. Globals that change unit strings or tip-window state are saved
 * and restored. Pointers go into 4-byte int fields, so these layouts assume 32-bit addresses.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using static Module1;
using static WatchLinkWeatLinkService.Module1;

public unsafe class OwnLogicTests
{
	/// <summary>
	/// The stub functions report how the dialog was ended and the last help call made, so the
	/// dialog test can check both.
	/// </summary>
	[DllImport("libhoststub.so")] static extern int StubGetDialogResult(IntPtr hwnd);
	[DllImport("libhoststub.so")] static extern uint StubGetHelpCall(uint* data);

	// Zeroed blocks from the C runtime, since the code frees some of them with free/delete.
	static byte* Block(int size) { byte* p = (byte*)malloc((uint)size); memset(p, 0, (uint)size); return p; }
	static sbyte* Ansi(string s) => (sbyte*)Marshal.StringToHGlobalAnsi(s);
	/// <summary>
	/// The text is read up to the first zero byte.
	/// </summary>
	static string Text(sbyte* s) => new string(s);

	[Fact]
	public void WeatherIndices()
	{
		// 100 °F, 50 %: Rothfusz gives 118.316; 10 mph cools by 0.70 × 0.44704 × 1.8 × 10 = 5.633.
		Assert.Equal(112.683f, CalcThwIndex(100f, 50f, 10f), 2);
		// Beyond 70 mph the cooling stays at its 70 mph value, 39.429.
		Assert.Equal(78.887f, CalcThwIndex(100f, 50f, 80f), 2);
		// THSW adds 1.1 / (8 + 0.45 × 10) × 800 = 70.4 and rounds to tenths.
		Assert.Equal(183.1f, CalcThswIndex(100f, 50f, 10f, 800f), 1);
		// 20 °F, 50 %, 20 mph: Steadman's simple form 14.05, wind chill 4.243 (NWS table: 4).
		Assert.Equal(-1.707f, CalcThwIndex(20f, 50f, 20f), 2);
		// Calm air: heat index alone. 85 °F at 90 % gets the humid +0.2, 95 °F at 10 % the dry -0.75.
		Assert.Equal(101.781f, CalcThwIndex(85f, 90f, 0f), 2);
		Assert.Equal(89.450f, CalcThwIndex(95f, 10f, 0f), 2);
		// A humidity of -32768, the missing marker, makes the index itself -32768; a missing solar
		// value does the same for THSW.
		Assert.Equal(-32768f, CalcThwIndex(100f, -32768f, 10f));
		Assert.Equal(-32768f, CalcThswIndex(100f, 50f, 10f, -32768f));
	}

	[Fact]
	public void RecordTextFields()
	{
		var rec = new WeatherDataObject();
		// InitWeatherData sets the fields to their missing markers, which is why the untouched
		// soil and leaf slots print "---".
		InitWeatherData(&rec);
		ConstructDateTime(&rec.wRecordDate, 7, 4, 2024);
		rec.extraValues1[1] = 45;
		rec.extraValues2[0] = 7;
		rec.bET = 125;
		sbyte* s = stackalloc sbyte[32];
		// The date prints as two-digit month, day and year: 7/4/2024 gives "07/04/24".
		Assert.Equal("07/04/24", Text(GetRecordDateString((DataRecordObject*)&rec, s)));
		Assert.Equal("45", Text(GetSoilString(&rec, WeatherDataID.WEATHER_ID_SOIL_MOISTURE_2_CODE, s)));
		Assert.Equal("---", Text(GetSoilString(&rec, WeatherDataID.WEATHER_ID_SOIL_MOISTURE_1_CODE, s)));
		Assert.Equal("7", Text(GetLeafString(&rec, WeatherDataID.WEATHER_ID_LEAF_WETNESS_1_CODE, s)));
		// A data id outside the leaf range gives "---" even though leaf slot 0 holds 7.
		Assert.Equal("---", Text(GetLeafString(&rec, WeatherDataID.WEATHER_ID_OUTSIDE_TEMP_CODE, s)));
		// bET counts thousandths, so 125 prints "0.125"; 255 is the missing marker and prints
		// "---".
		Assert.Equal("0.125", Text(GetETString(&rec, s)));
		rec.bET = 255;
		Assert.Equal("---", Text(GetETString(&rec, s)));
		Assert.Equal("-12.3", Text(fcz(-12.3f, s, false)));
	}

	[Fact]
	public void DailySummary()
	{
		DateTime d1, d2;
		ConstructDateTime(&d1, 7, 4, 2024);
		ConstructDateTime(&d2, 7, 5, 2024);
		// The blocks come from malloc because the test releases them with free.
		byte* a = Block(378), b = Block(378), c = Block(378);
		evq((DailySummaryObject*)a, &d1);
		// Right after evq, wind speed has no value and reads -32768.
		Assert.Equal(-32768f, euo((DailySummary1Object*)a, WeatherDataID.WEATHER_ID_WIND_SPEED_CODE));
		// Outside temperature 60 + 70 + 80 over 3 readings; rain 0.25; the day values @312..368.
		*(double*)(a + 232) = 210.0; *(short*)(a + 328) = 3;
		*(double*)(a + 304) = 0.25;
		*(double*)(a + 312) = 72.34; *(double*)(a + 320) = 55.0;
		*(double*)(a + 352) = 12.5; *(double*)(a + 360) = 2.46; *(double*)(a + 368) = 3.3;
		Assert.True(evu((DailySummaryObject*)a));
		// 210 over the 3 readings is 70.0, stored in tenths as 700.
		Assert.Equal(700, *(short*)(a + 40));
		Assert.Equal(-32768, *(short*)(a + 42));  // no count
		// Rain of 0.25 is stored in thousandths as 250.
		Assert.Equal(250, *(short*)(a + 82));
		// 72.34 comes back rounded to tenths as 72.3, and 2.46 as 2.5.
		Assert.Equal(72.3f, eut((DailySummaryObject*)a), 3);
		Assert.Equal(55.0f, euu((DailySummaryObject*)a), 3);
		Assert.Equal(2.5f, eug((DailySummary1Object*)a, WeatherDataID.WEATHER_ID_WIND_SPEED_CODE, true), 3);
		Assert.Equal(3.3f, euo((DailySummary1Object*)a, WeatherDataID.WEATHER_ID_WIND_SPEED_CODE), 3);
		// The second half begins at a + 116 and is read through its own DailySummary2Object
		// functions.
		Assert.Equal(12.5f, evf((DailySummary2Object*)(a + 116), WeatherDataID.WEATHER_ID_WIND_SPEED_CODE), 3);
		Assert.Equal(-32768f, evd((DailySummary2Object*)(a + 116), WeatherDataID.WEATHER_ID_WIND_SPEED_CODE));
		Assert.Equal(-32768f, evj((DailySummary2Object*)(a + 116), WeatherDataID.WEATHER_ID_RAIN_CODE, true));
		// etq's reset: byte 88 missing; highs/lows left at 32767 and bytes 80/81 of 255 cleared by evu.
		Assert.Equal(-32768f, eum((DailySummary1Object*)a, WeatherDataID.WEATHER_ID_WIND_SPEED_CODE));
		Assert.Equal(-32768, *(short*)(a + 34));
		Assert.Equal(-32768, *(short*)(a + 68));
		Assert.Equal(-32768, *(short*)(a + 30));
		Assert.Equal(0, a[80] + a[81]);
		Assert.Equal(new byte[] { 0, 0, 0x88 }, new[] { a[113], a[114], a[115] });
		Assert.True(evy((DailySummaryObject*)a, &d1));
		// The halves go to other summaries: same date state 0, mismatched state 2 (first half) or 1.
		evq((DailySummaryObject*)b, &d1);
		evq((DailySummaryObject*)c, &d2);
		Assert.True(evr((DailySummaryObject*)b, (DailySummary1Object*)a));
		Assert.True(evs((DailySummaryObject*)b, (DailySummary2Object*)(a + 116)));
		// The state byte is at 377 of the receiving summary, and the first half's 700 is copied
		// into b at 40.
		Assert.Equal(0, b[377]);
		Assert.Equal(700, *(short*)(b + 40));
		Assert.True(evr((DailySummaryObject*)c, (DailySummary1Object*)a));
		Assert.Equal(2, c[377]);
		evq((DailySummaryObject*)c, &d2);
		Assert.True(evs((DailySummaryObject*)c, (DailySummary2Object*)(a + 116)));
		Assert.Equal(1, c[377]);
		// evr refuses the block at a + 116 when it is passed as a first half.
		Assert.False(evr((DailySummaryObject*)c, (DailySummary1Object*)(a + 116)));
		free(a); free(b); free(c);
	}

	[Fact]
	public void PlotDataModel()
	{
		var ds = (DataSets*)Block(24);
		DataSets_Construct(ds);
		var sets = new DataSet*[2];
		var vars = new DataVariable*[4];
		for (int i = 0; i < 2; i++)
		{
			sets[i] = DataSet_Construct((DataSet*)Block(28));
			*(int*)((i == 0 ? (byte*)ds + 8 : (byte*)sets[0] + 24)) = (int)sets[i];
			for (int j = 0; j < 2; j++)
			{
				var v = vars[i * 2 + j] = DataVariable_Construct((DataVariable*)Block(68));
				DataVariable_SetString(v, DataVariableStrings.Name, Ansi("V" + i + j));
				*(int*)((j == 0 ? (byte*)sets[i] + 8 : (byte*)vars[i * 2] + 64)) = (int)v;
			}
		}
		Assert.Equal("V11", Text(DataVariable_GetString(DataSets_GetVariable(ds, 1, 1), DataVariableStrings.Name, null)));
		Assert.True(DataSets_GetVariable(ds, 0, 2) == null);
		Assert.True(DataSets_GetVariable(ds, 2, 0) == null);
		// Indices past either chain, or negative ones, give null rather than a variable.
		Assert.True(DataSets_GetVariable(ds, -1, -1) == null);

		var list = DataList_Construct((DataList*)Block(32), ds);
		var e0 = DataListElement_Construct((DataListElement*)Block(32), ds);
		var e1 = DataListElement_Construct((DataListElement*)Block(32), ds);
		*(int*)((byte*)e0 + 12) = 1; *(int*)((byte*)e0 + 16) = 0;
		*(int*)((byte*)e1 + 12) = 0; *(int*)((byte*)e1 + 16) = 1;
		*(int*)((byte*)list + 8) = (int)e0;
		*(int*)e0 = (int)e1;
		*(int*)((byte*)list + 20) = 2;
		// e0 points at set 1, variable 0, which is vars[2]; e1 points at set 0, variable 1, which
		// is vars[1]; index 2 is past the count of 2.
		Assert.True(GetDataListVariable(list, 0) == vars[2]);
		Assert.True(GetDataListVariable(list, 1) == vars[1]);
		Assert.True(GetDataListVariable(list, 2) == null);

		var lists = ConstructDataLists((DataLists*)Block(20), ds);
		var list2 = DataList_Construct((DataList*)Block(32), ds);
		*(int*)lists = (int)list;
		*(int*)((byte*)list + 24) = (int)list2;
		byte* station = Block(1936);
		*(int*)(station + 1148) = (int)lists;
		*(short*)(station + 1152) = 1;
		Assert.True(GetCurrentDataList((Station*)station) == list2);
		*(short*)(station + 1152) = 2;
		Assert.True(GetCurrentDataList((Station*)station) == null);
		*(int*)(station + 1148) = 0;
		Assert.True(GetCurrentDataList((Station*)station) == null);
		DestroyDataLists(lists);
		DataSets_Destruct(ds);
		free(lists); free(ds); free(station);
	}

	[Fact]
	public void PlotVariables()
	{
		byte* sum = Block(644 + 4 * 366), hl = Block(656 + 4 * 366);
		foreach (IntPtr block in new[] { (IntPtr)sum, (IntPtr)hl })
		{
			byte* p = (byte*)block;
			float* values = (float*)malloc(8);
			int* minutes = (int*)malloc(8);
			values[0] = 1.5f; values[1] = -32768f;
			minutes[0] = 0; minutes[1] = 10;
			*(int*)(p + 40) = (int)values; *(int*)(p + 44) = (int)minutes; *(int*)(p + 48) = 2;
		}
		float val; int min;
		Assert.Equal(0, ezi((SumVariable*)sum, &val, 0, &min));
		Assert.Equal((1.5f, 0), (val, min));
		// A -32768 value still returns its minute, 10, but the call reports -1.
		Assert.Equal(-1, ezi((SumVariable*)sum, &val, 1, &min));  // missing value
		Assert.Equal(10, min);
		Assert.Equal(-1, ezi((SumVariable*)sum, &val, 2, &min));  // past the end
		// Summed: rain reads the per-day floats @644; temperature still takes the points.
		sum[96] = 1;
		*(int*)(sum + 36) = (int)WeatherDataID.WEATHER_ID_RAIN_CODE;
		*(float*)(sum + 644 + 8) = 0.75f;
		Assert.Equal(0, ezi((SumVariable*)sum, &val, 2, &min));
		Assert.Equal((0.75f, 2880), (val, min));
		*(int*)(sum + 36) = (int)WeatherDataID.WEATHER_ID_OUTSIDE_TEMP_CODE;
		Assert.Equal(0, ezi((SumVariable*)sum, &val, 0, &min));
		*(int*)(sum + 36) = (int)WeatherDataID.WEATHER_ID_SOIL_MOISTURE_1_CODE;
		// In summed mode soil moisture 1 yields no value, while outside temperature still reads
		// the point list.
		Assert.Equal(-1, ezi((SumVariable*)sum, &val, 0, &min));
		ezh((SumVariable*)sum);
		sum[96] = 0;
		// After ezh has run and the flag is cleared, index 0 no longer yields a point.
		Assert.Equal(-1, ezi((SumVariable*)sum, &val, 0, &min));

		Assert.Equal(0, ezr((HiLowVariable*)hl, &val, 0, &min));
		// For the high/low block the flag is byte 652 and the day values start at 656; wind gust
		// index 1 reads 31 from 660, with minute 2160, that is 1.5 × 1440.
		hl[652] = 1;
		*(int*)(hl + 36) = (int)WeatherDataID.WEATHER_ID_WIND_GUST_SPEED_CODE;
		*(float*)(hl + 656 + 4) = 31f;
		Assert.Equal(0, ezr((HiLowVariable*)hl, &val, 1, &min));
		Assert.Equal((31f, 2160), (val, min));
		*(int*)(hl + 36) = (int)WeatherDataID.WEATHER_ID_OUTSIDE_TEMP_CODE;
		Assert.Equal(-1, ezr((HiLowVariable*)hl, &val, 1, &min));
		ezo((HiLowVariable*)hl);
		// After ezo, the point count and the values pointer are both zero.
		Assert.Equal(0, *(int*)(hl + 48) + *(int*)(hl + 40));

		// Name, colour and unit of the variable.
		var v = DataVariable_Construct((DataVariable*)Block(68));
		DataVariable_SetString(v, DataVariableStrings.Name, Ansi("Wind"));
		DataVariable_SetColor(v, DataVariableColors.High, 0xFF0000);
		*(int*)(hl + 16) = (int)v;
		*(int*)(hl + 624) = (int)DataVariableColors.High;
		*(int*)(hl + 20) = (int)WeatherDataID.WEATHER_ID_WIND_SPEED_CODE;
		sbyte* s = stackalloc sbyte[32];
		Assert.Equal("Wind", Text(eyt((PlotVariable*)hl, s)));
		Assert.Equal(0xFF0000u, eze((PlotVariable*)hl));
		int dai0 = dai, dbd0 = dbd, dbh0 = dbh, dbq0 = dbq;
		try
		{
			dai = 2;
			// With dai at 2, the unit string is cut to the 3 characters "km/".
			Assert.Equal("km/", Text(eys((PlotVariable*)hl, s, 3)));
			dai = 0;
			Assert.Equal("mph", Text(eys((PlotVariable*)hl, s, 16)));
			dbd = 1; dbh = 3; dbq = 1;
			// With dbd, dbh and dbq set, the unit strings switch to C, hPa and mm/hr, while
			// humidity stays "%".
			Assert.Equal("C", Text(fcr(WeatherDataID.WEATHER_ID_WIND_CHILL_CODE, s, 16)));
			Assert.Equal("hPa", Text(fcr(WeatherDataID.WEATHER_ID_CORRECTED_BAR_CODE, s, 16)));
			Assert.Equal("mm/hr", Text(fcr(WeatherDataID.WEATHER_ID_RAIN_RATE_CODE, s, 16)));
			Assert.Equal("%", Text(fcr(WeatherDataID.WEATHER_ID_OUTSIDE_HUM_CODE, s, 16)));
		}
		finally
		{
			dai = dai0; dbd = dbd0; dbh = dbh0; dbq = dbq0;
		}
		DataVariable_Destruct(v);
		free(v); free(sum); free(hl);
	}

	// ewq on a date at UTC hours fTime; gives the local time as month/day hh:mm.
	static string Local(byte* sun, short month, short day, short year, float fTime)
	{
		DateTime d;
		ConstructDateTime(&d, month, day, year);
		ewq((SunriseSunset*)sun, &d, fTime);
		// Minutes print with two digits, so a value of 5 shows as ":05".
		return $"{d.wMonth}/{d.wDay} {d.wHour}:{d.wMinute:00}";
	}

	[Fact]
	public void SunTimesAndDaylightSaving()
	{
		byte* sun = Block(76 + 1348);
		*(float*)(sun + 56) = -5f;
		sun[68] = 1;
		faf((DaylightSavingsCalc*)(sun + 76), 1);
		// Automatic mode: 10:30 UTC is 5:30 standard time, 6:30 in daylight time.
		Assert.Equal("7/4 6:30", Local(sun, 7, 4, 2024, 10.5f));
		Assert.Equal("1/15 5:30", Local(sun, 1, 15, 2024, 10.5f));
		// 2024 runs from Sunday March 10 2:00 to Sunday November 3 2:00 daylight (1:00 standard).
		Assert.Equal("3/10 1:59", Local(sun, 3, 10, 2024, 6f + 59f / 60f));
		Assert.Equal("3/10 3:00", Local(sun, 3, 10, 2024, 7f));
		Assert.Equal("11/3 1:59", Local(sun, 11, 3, 2024, 5f + 59f / 60f));
		Assert.Equal("11/3 1:00", Local(sun, 11, 3, 2024, 6f));
		// The check uses the local date: 3:00 UTC on March 10 is 22:00 on March 9.
		Assert.Equal("3/9 22:00", Local(sun, 3, 10, 2024, 3f));
		// 2025 runs from March 9; no daylight time before 2000 or with the flag off.
		Assert.Equal("3/9 6:30", Local(sun, 3, 9, 2025, 10.5f));
		Assert.Equal("7/4 5:30", Local(sun, 7, 4, 1999, 10.5f));
		sun[68] = 0;
		// With the flag off, July stays at standard time, 5:30.
		Assert.Equal("7/4 5:30", Local(sun, 7, 4, 2024, 10.5f));
		// Manual mode: 5.5 hours plus the manual hour, in winter too.
		*(float*)(sun + 56) = 5.5f;
		// In manual mode 10.5 + 5.5 = 16:00, plus the manual hour, gives 17:00 even in January.
		sun[70] = 1; sun[69] = 1;
		Assert.Equal("1/15 17:00", Local(sun, 1, 15, 2024, 10.5f));
		free(sun);
	}

	[Fact]
	public void DaylightHoursDialog()
	{
		byte* sun = Block(76 + 1348);
		*(float*)(sun + 56) = 3f;
		sun[68] = 1;
		*(int*)(sun + 76 + 1344) = -60;
		var dh = (DaylightHours*)Block(sizeof(DaylightHours));
		dh->pSunriseSunset = (SunriseSunset*)sun;
		HWND__* w1 = (HWND__*)0x0D1A1001, w2 = (HWND__*)0x0D1A1002, w3 = (HWND__*)0x0D1A1003, w4 = (HWND__*)0x0D1A1004;

		// 272 is WM_INITDIALOG; it loads zone hours, daylight and manual flags from the sun block
		// and centres the 300 × 200 window: (1024 − 300) / 2 = 362, (768 − 200) / 2 = 284.
		Assert.Equal(1, exh(dh, w1, 272, 0, 0));
		Assert.Equal((3f, (byte)1, (byte)0, (byte)0), (dh->zoneHours, dh->useDst, dh->manualDst, dh->manualMode));
		int* rect = stackalloc int[4];
		GetWindowRect(w1, rect);
		Assert.Equal(new[] { 362, 284, 662, 484 }, new[] { rect[0], rect[1], rect[2], rect[3] });  // 300 × 200 on 1024 × 768

		dh->zoneHours = 15f;  // out of range: stays open, nothing written
		// 273 is WM_COMMAND with wParam 1 (IDOK); a zone of 15 keeps the dialog open, with no end
		// result recorded and 56 left unchanged.
		Assert.Equal(1, exh(dh, w2, 273, 1, 0));
		Assert.Equal(-1, StubGetDialogResult((IntPtr)w2));
		Assert.Equal(3f, *(float*)(sun + 56));
		dh->zoneHours = -5f;
		// Cancel (2) ends the dialog with 2 and writes nothing back, even for a valid -5.
		Assert.Equal(1, exh(dh, w3, 273, 2, 0));
		Assert.Equal(2, StubGetDialogResult((IntPtr)w3));
		Assert.Equal(3f, *(float*)(sun + 56));
		dh->manualMode = 1;
		// With manual mode on, OK writes -5 to 56, sets byte 70 and rewrites the int at 76 + 1344
		// from -60 to 60.
		Assert.Equal(1, exh(dh, w2, 273, 1, 0));
		Assert.Equal(1, StubGetDialogResult((IntPtr)w2));
		Assert.Equal((-5f, (byte)1), (*(float*)(sun + 56), sun[70]));
		Assert.Equal(60, *(int*)(sun + 76 + 1344));

		// wParam 9 makes a help call, which the stub records with its command and data.
		Assert.Equal(1, exh(dh, w1, 273, 9, 0));
		uint data;
		Assert.Equal(15u, StubGetHelpCall(&data));
		Assert.Equal(50u, data);
		Assert.Equal(0, exh(dh, w1, 15, 0, 0));  // not handled
		dh->pSunriseSunset = null;
		// Without a SunriseSunset, WM_INITDIALOG ends the dialog with 2.
		Assert.Equal(1, exh(dh, w4, 272, 0, 0));
		Assert.Equal(2, StubGetDialogResult((IntPtr)w4));

		bool ok = autoStuffOk;
		crs = (void*)0x7001; crq = (void*)0x7002; autoStuffOk = false;
		// GetTipWindow returns crs; DestroyTipWindow clears crs and crq and sets autoStuffOk,
		// which the test then restores.
		Assert.True(GetTipWindow() == (HWND__*)0x7001);
		DestroyTipWindow();
		Assert.True(crs == null && crq == null && autoStuffOk);
		autoStuffOk = ok;
		tagMSG msg;
		Assert.Equal(0, DispatchMessage(&msg));
		free(dh); free(sun);
	}

	[Fact]
	public void PlotSpansAndSolarTerms()
	{
		Assert.True(SpanGreaterOrEqual(PlotSpan.SPANhourly, PlotSpan.SPANminutes));
		Assert.False(SpanGreaterOrEqual(PlotSpan.SPANminutes, PlotSpan.SPANhourly));
		// Octant and quadrant, and likewise yearly and all, are neither of them ≥ the other; only
		// all against itself holds.
		Assert.False(SpanGreaterOrEqual(PlotSpan.SPANoctant, PlotSpan.SPANquadrant));
		Assert.True(SpanGreaterOrEqual(PlotSpan.SPANweekly, PlotSpan.SPANdaily));
		Assert.False(SpanGreaterOrEqual(PlotSpan.SPANdaily, PlotSpan.SPANweekly));
		Assert.True(SpanGreaterOrEqual(PlotSpan.SPANquarterly, PlotSpan.SPANbiweekly));
		Assert.False(SpanGreaterOrEqual(PlotSpan.SPANbiweekly, PlotSpan.SPANmonthly));
		Assert.False(SpanGreaterOrEqual(PlotSpan.SPANyearly, PlotSpan.SPANall));
		Assert.False(SpanGreaterOrEqual(PlotSpan.SPANall, PlotSpan.SPANyearly));
		Assert.True(SpanGreaterOrEqual(PlotSpan.SPANall, PlotSpan.SPANall));
		byte* hl = Block(656 + 4 * 366);
		ezv((HiLowVariable*)hl, PlotSpan.SPANdaily);
		// ezv stores monthly at 644 when given daily, but keeps yearly as it is.
		Assert.Equal((int)PlotSpan.SPANmonthly, *(int*)(hl + 644));
		ezv((HiLowVariable*)hl, PlotSpan.SPANyearly);
		Assert.Equal((int)PlotSpan.SPANyearly, *(int*)(hl + 644));
		free(hl);
		// March 1 moves one weekday a year and two after a leap year; none before 2000.
		Assert.Equal(2, fai(null, 2024));
		Assert.Equal(3, fai(null, 2025));
		Assert.Equal(-1, fai(null, 1999));
		Assert.Equal(0, ewp(null));
		// t 0.5, L 0.3, M 1.2 rad: e = 0.0167086334, E = 229.18 × r = -1.06217 minutes.
		double* sv = stackalloc double[9];
		sv[0] = 0.5; sv[1] = 0.3; sv[2] = 1.2;
		// sv[0..2] are the inputs, and eqn_of_time writes e to sv[5] and the result in minutes to
		// sv[8].
		eqn_of_time((SolarValuesTag*)sv);
		Assert.Equal(0.0167086334, sv[5], 9);
		Assert.Equal(-1.06217, sv[8], 4);
	}

	[Fact]
	public void DataListNamesActivityAndHighLow()
	{
		var ds = (DataSets*)Block(24);
		var list = DataList_Construct((DataList*)Block(32), ds);
		// The constructor stores the DataSets pointer at list + 28.
		Assert.True(*(DataSets**)((byte*)list + 28) == ds);
		SetDataListName(list, Ansi("Outside"));
		sbyte* first = GetDataListName(list, null);
		SetDataListName(list, Ansi("In"));
		// A shorter name reuses the same buffer, whose capacity at list + 4 stays 8, enough for
		// "Outside" plus its zero.
		Assert.True(GetDataListName(list, null) == first);
		Assert.Equal(8, *(int*)((byte*)list + 4));
		SetDataListName(list, Ansi("Temperatures"));
		Assert.Equal("Temperatures", Text(GetDataListName(list, (sbyte*)Block(16))));
		// "Temperatures" needs 12 + 1 = 13 bytes, so the capacity grows to 13; with a buffer,
		// GetDataListName copies into it.
		Assert.Equal(13, *(int*)((byte*)list + 4));
		var e0 = DataListElement_Construct((DataListElement*)Block(32), ds);
		var e1 = DataListElement_Construct((DataListElement*)Block(32), ds);
		*(int*)((byte*)list + 8) = (int)e0;
		*(int*)e0 = (int)e1;
		SetDataListActive(list, true);
		// SetDataListActive follows the element chain and sets byte 20 of every element.
		Assert.Equal(1, ((byte*)e0)[20]);
		Assert.Equal(1, ((byte*)e1)[20]);
		Assert.True(DataListElement_UpdateHighLow(e0, 5f));
		Assert.Equal(5f, DataListElement_GetHighLow(e0, true));
		Assert.Equal(5f, DataListElement_GetHighLow(e0, false));
		// The first value sets both high and low; repeating 5 changes nothing and returns false,
		// while -2 lowers the low.
		Assert.False(DataListElement_UpdateHighLow(e0, 5f));
		Assert.True(DataListElement_UpdateHighLow(e0, -2f));
		Assert.Equal(-2f, DataListElement_GetHighLow(e0, false));
		ResetDataList(list, null);
		Assert.Equal(0, GetDataListCount(list));
		// ResetDataList clears the count, the first element and the DataSets pointer but keeps the
		// name.
		Assert.True(*(int*)((byte*)list + 8) == 0 && *(int*)((byte*)list + 28) == 0);
		Assert.Equal("Temperatures", Text(GetDataListName(list, null)));
		var lists = ConstructDataLists((DataLists*)Block(20), ds);
		*(int*)lists = (int)list;
		ResetDataLists(lists, null);
		// ResetDataLists clears the first list and the field at 16.
		Assert.True(*(int*)lists == 0 && *(int*)((byte*)lists + 16) == 0);
		free(lists); free(ds);
	}
}
