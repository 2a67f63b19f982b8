/*
 * Checks the DateTime helpers of Module1 on dates built with D: construction, packed dates, time
 * of day, and minute and day steps that carry across midnight, month and year ends. It also checks
 * month lengths, leap years and the six ordering tests, each with invalid dates as well. Results
 * are compared as strings from S, so one assertion checks a whole date.
 */
using Xunit;
using static Module1;

public unsafe class CalendarTests
{
	/// <summary>
	/// The plain constructor zeroes every field first, as the first test checks. Time is set after
	/// both constructors, so the given minutes stand whatever they wrote.
	/// </summary>
	static DateTime D(short month, short day, short year, short minutes = 0)
	{
		DateTime d;
		ConstructDateTime(&d);
		ConstructDateTime(&d, month, day, year);
		d.Time = minutes;
		return d;
	}

	static string S(DateTime d) => $"{d.wMonth}/{d.wDay}/{d.wYear} {d.Time}";

	// Job 3: a date built, packed, timed and moved across midnight, month and year ends.
	[Fact]
	public void DateIsPackedTimedAndMovedAcrossYearEnd()
	{
		DateTime d;
		byte* raw = (byte*)&d;
		// 0x5A in every byte makes any byte the constructor leaves unset show as nonzero. Bytes 2,
		// 3 and 23 lie outside all fields and are skipped.
		for (int i = 0; i < 24; i++) raw[i] = 0x5A;
		ConstructDateTime(&d);
		for (int i = 0; i < 23; i++) Assert.True(raw[i] == 0 || i == 2 || i == 3, $"byte {i}");
		// The packed form is year << 16 | month << 8 | day.
		Assert.Equal(0, SetDate(&d, 2023 << 16 | 12 << 8 | 31));
		Assert.Equal(1, d.bValid);
		Assert.Equal(2023 << 16 | 12 << 8 | 31, GetPackedDate(&d));
		// 23.75 hours is 23 h 45 min, so Time = 23 * 60 + 45 = 1425.
		SetTimeOfDay(&d, 23.75f);
		Assert.Equal("23:45:0 1425", $"{d.wHour}:{d.wMinute}:{d.wSecond} {d.Time}");
		// 1425 + 20 = 1445 passes 1440, so Time wraps to 5 and the day rolls over the year end.
		AddMinutes(&d, 20);
		Assert.Equal("1/1/2024 5", S(d));
		// 5 - 3000 = -2995 takes three additions of 1440 to reach 1325, so the date moves back
		// three days, from 1/1 to 12/29.
		SubtractMinutes(&d, 3000);
		Assert.Equal("12/29/2023 1325", S(d));
		DateTime copy;
		ConstructDateTime(&copy, &d);
		Assert.Equal(S(d), S(copy));
		// A packed 0, like the negative value below, clears the date and leaves bValid 0.
		SetDate(&d, 0);
		Assert.Equal("0/0/0", $"{d.wMonth}/{d.wDay}/{d.wYear}");
		Assert.Equal(0, d.bValid);
		Assert.Equal(0, GetPackedDate(&d));
		SetDate(&copy, -5);
		Assert.Equal(0, copy.bValid);
	}

	[Fact]
	public void MinutesWrapOncePerDayAndNegativeCountsReverse()
	{
		var d = D(1, 1, 2024, 30);
		// 30 - 90 = -60 wraps to 1380 on the day before.
		SubtractMinutes(&d, 90);
		Assert.Equal("12/31/2023 1380", S(d));
		// 1380 + 1500 = 2880, two whole days, so Time lands on 0.
		AddMinutes(&d, 1500);
		Assert.Equal("1/2/2024 0", S(d));
		// A negative count runs the other way. 0 - 1 wraps to 1439 on the day before, and
		// subtracting -2 adds 2 to reach 1 on the next day.
		AddMinutes(&d, -1);
		Assert.Equal("1/1/2024 1439", S(d));
		SubtractMinutes(&d, -2);
		Assert.Equal("1/2/2024 1", S(d));
		SubtractMinutes(&d, 0);
		Assert.Equal("1/2/2024 1", S(d));
		// Rounds the fraction of an hour to the minute; seconds are reset.
		d.wSecond = 9;
		SetTimeOfDay(&d, 0.99f);
		Assert.Equal("0:59:0 59", $"{d.wHour}:{d.wMinute}:{d.wSecond} {d.Time}");
		d.wHour = 2;
		d.wMinute = 3;
		d.wSecond = 4;
		// 2 * 3600 + 3 * 60 + 4 = 7384. Combining hours and minutes then gives 2 * 60 + 3 = 123,
		// dropping the seconds.
		Assert.Equal(2 * 3600 + 3 * 60 + 4, GetSecondsOfDay(&d));
		CombineHoursAndMinutes(&d);
		Assert.Equal(123, d.Time);
		d.Time = 601;
		SplitMinutesOfDay(&d);
		Assert.Equal("10:1", $"{d.wHour}:{d.wMinute}");
		// An invalid date keeps its date while the time wraps.
		d.bValid = 0;
		d.Time = 1430;
		// 1430 + 20 = 1450 wraps to 10 without moving the date.
		AddMinutes(&d, 20);
		Assert.Equal("1/2/2024 10", S(d));
		SubtractMinutes(&d, 20);
		Assert.Equal("1/2/2024 1430", S(d));
	}

	[Fact]
	public void DaysStepAcrossMonthEndsAndLeapDays()
	{
		string Next(short m, short day, short y) { var d = D(m, day, y); NextDay(&d); return S(d); }
		string Prev(short m, short day, short y) { var d = D(m, day, y); PreviousDay(&d); return S(d); }
		Assert.Equal("2/1/2024 0", Next(1, 31, 2024));
		Assert.Equal("1/16/2024 0", Next(1, 15, 2024));
		Assert.Equal("5/1/2024 0", Next(4, 30, 2024));
		Assert.Equal("4/30/2024 0", Next(4, 29, 2024));
		Assert.Equal("1/1/2024 0", Next(12, 31, 2023));
		Assert.Equal("12/31/2023 0", Next(12, 30, 2023));
		Assert.Equal("2/29/2024 0", Next(2, 28, 2024));
		Assert.Equal("3/1/2024 0", Next(2, 29, 2024));
		Assert.Equal("2/28/2024 0", Next(2, 27, 2024));
		Assert.Equal("3/1/2023 0", Next(2, 28, 2023));
		Assert.Equal("3/1/1900 0", Next(2, 28, 1900));
		Assert.Equal("2/29/2000 0", Next(2, 28, 2000));
		// Both steps leave a month of 13 as it is.
		Assert.Equal("13/5/2024 0", Next(13, 5, 2024));
		Assert.Equal("2/29/2024 0", Prev(3, 1, 2024));
		Assert.Equal("2/28/1900 0", Prev(3, 1, 1900));
		Assert.Equal("2/29/2000 0", Prev(3, 1, 2000));
		Assert.Equal("3/4/2024 0", Prev(3, 5, 2024));
		Assert.Equal("12/31/2023 0", Prev(1, 1, 2024));
		Assert.Equal("1/1/2024 0", Prev(1, 2, 2024));
		Assert.Equal("7/31/2024 0", Prev(8, 1, 2024));
		Assert.Equal("8/30/2024 0", Prev(8, 31, 2024));
		Assert.Equal("4/30/2024 0", Prev(5, 1, 2024));
		Assert.Equal("5/1/2024 0", Prev(5, 2, 2024));
		Assert.Equal("13/5/2024 0", Prev(13, 5, 2024));
		var d = D(1, 1, 2024);
		// 2024 is a leap year, so 366 days lead from 1/1/2024 to 1/1/2025.
		AddDays(&d, 366);
		Assert.Equal("1/1/2025 0", S(d));
		SubtractDays(&d, 366);
		Assert.Equal("1/1/2024 0", S(d));
		// A negative day count changes nothing, unlike a negative minute count.
		AddDays(&d, -3);
		SubtractDays(&d, 0);
		Assert.Equal("1/1/2024 0", S(d));
		d.bValid = 0;
		AddDays(&d, 1);
		SubtractDays(&d, 1);
		NextDay(&d);
		PreviousDay(&d);
		Assert.Equal("1/1/2024 0", S(d));
	}

	[Fact]
	public void MonthLengthsLeapYearsAndMonthSteps()
	{
		int Days(short m, short y) { var d = D(m, 1, y); return GetDaysInMonth(&d); }
		int Leap(short y) { var d = D(1, 1, y); return IsLeapYear(&d); }
		// 1900 is not a leap year and 2000 is, and month 13 counts 31 days.
		Assert.Equal("31 29 28 28 29 31 30 31 30 31 31", $"{Days(1, 2024)} {Days(2, 2024)} {Days(2, 2023)} {Days(2, 1900)} {Days(2, 2000)} {Days(3, 1)} {Days(4, 1)} {Days(8, 1)} {Days(11, 1)} {Days(12, 1)} {Days(13, 1)}");
		Assert.Equal("0 1 1 0", $"{Leap(1900)} {Leap(2000)} {Leap(2024)} {Leap(2023)}");
		var d = D(12, 15, 2023);
		// Stepping forward from December carries into January of the next year, and stepping back
		// returns across it.
		NextMonth(&d);
		Assert.Equal("1/15/2024 0", S(d));
		NextMonth(&d);
		Assert.Equal("2/15/2024 0", S(d));
		PreviousMonth(&d);
		PreviousMonth(&d);
		Assert.Equal("12/15/2023 0", S(d));
		PreviousMonth(&d);
		Assert.Equal("11/15/2023 0", S(d));
		NextYear(&d);
		Assert.Equal(2024, d.wYear);
		PreviousYear(&d);
		PreviousYear(&d);
		Assert.Equal(2022, d.wYear);
	}

	[Fact]
	public void ComparisonsOrderYearMonthDayThenMinutesAndRefuseInvalidDates()
	{
		// The flags are in this order: earlier, earlier or same, later, later or same, same date,
		// different date.
		string Cmp(DateTime a, DateTime b) =>
			$"{(IsEarlier(&a, &b) ? 1 : 0)}{(IsEarlierOrSame(&a, &b) ? 1 : 0)}{(IsLater(&a, &b) ? 1 : 0)}{(IsLaterOrSame(&a, &b) ? 1 : 0)}{(IsSameDate(&a, &b) ? 1 : 0)}{(IsDifferentDate(&a, &b) ? 1 : 0)}";
		var a = D(3, 5, 2024, 600);
		// With the same date and earlier minutes, the earlier tests hold and the date counts as
		// the same.
		Assert.Equal("110010", Cmp(a, D(3, 5, 2024, 700)));
		Assert.Equal("001110", Cmp(a, D(3, 5, 2024, 500)));
		Assert.Equal("010110", Cmp(a, D(3, 5, 2024, 600)));
		Assert.Equal("110001", Cmp(a, D(3, 6, 2024)));
		Assert.Equal("001101", Cmp(a, D(3, 4, 2024, 1439)));
		Assert.Equal("110001", Cmp(a, D(4, 1, 2024)));
		Assert.Equal("001101", Cmp(a, D(2, 29, 2024, 1439)));
		Assert.Equal("001101", Cmp(D(1, 1, 2025), D(12, 31, 2024)));
		Assert.Equal("110001", Cmp(D(12, 31, 2023), D(1, 1, 2024)));
		// Only the minutes total counts, not the split hour and minute.
		var b = D(3, 5, 2024, 600);
		b.wHour = 23;
		Assert.Equal("010110", Cmp(a, b));
		var invalid = D(3, 5, 2024, 600);
		invalid.bValid = 0;
		// With either side invalid, every test is false, the date tests too.
		Assert.Equal("000000", Cmp(a, invalid));
		Assert.Equal("000000", Cmp(invalid, a));
	}
}
