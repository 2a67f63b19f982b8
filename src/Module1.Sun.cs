using static WatchLinkWeatLinkService.Module1;

internal partial class Module1
{
	/// <summary>
	/// Turns a UTC time into local time: adds zoneHours (fraction truncated to the minute) and,
	/// when useDst and the local standard time falls in daylight time, the shift faf stored @1344.
	/// Daylight time runs from 2:00 standard time on the second Sunday of March to 2:00 daylight
	/// time (1:00 standard) on the first Sunday of November; there is none before 2000.
	/// </summary>
	internal static unsafe void faj(DaylightSavingsCalc* a, DateTime* d, float zoneHours, bool useDst)
	{
		AddMinutes(d, (short)(int)(zoneHours * 60.0));
		if (!useDst)
		{
			return;
		}
		int shift = fai(a, d->wYear);
		if (shift < 0)
		{
			return;
		}
		// March 1, 2000 was a Wednesday (3, counting Sunday as 0); November 1 falls on the same
		// weekday as March 1.
		int firstSunday = 1 + (7 - (3 + shift) % 7) % 7;
		int month = d->wMonth;
		int day = d->wDay;
		int minutes = d->Time;
		bool inside = month > 3 && month < 11
			|| month == 3 && (day > firstSunday + 7 || day == firstSunday + 7 && minutes >= 120)
			|| month == 11 && (day < firstSunday || day == firstSunday && minutes < 60);
		if (inside)
		{
			AddMinutes(d, (short)*(int*)((byte*)a + 1344));
		}
	}
}
