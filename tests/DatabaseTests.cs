/*
 * The fixture builds a temporary database folder, writing each month file with the library's own
 * InitHeader, _write and WriteHeader. It then points a zeroed unmanaged WeatherDatabase at that
 * folder. The database tests check physical and logical record numbers, the date kept from the
 * last read, stepping through days, day lookups, writes, and removing a year. RainTests keeps a
 * RainDatabase in memory and checks ordered years, monthly totals, statistics, unit storage and
 * closing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;
using static Module1;
using static WeatherLink.Module1;

// A database folder of two monthly files, each day starting with its two summary slots (types 2, 3):
// 2023-12: day 30 = physical 0..4 (archive times 700 705 710), day 31 = 5..8 (1435 1440)
// 2024-01: day 1 = physical 9..12 (5 10), day 3 = 13..15 (60); logical 0..4 in 2023-12, 5..7 in 2024-01.
public unsafe class DatabaseTests : IDisposable
{
	readonly string dir = Path.Combine(Path.GetTempPath(), "wdb" + Guid.NewGuid().ToString("N"));
	readonly WeatherDatabase* wdb = (WeatherDatabase*)Marshal.AllocHGlobal(sizeof(WeatherDatabase));
	public DatabaseTests()
	{
		memset(wdb, 0, (uint)sizeof(WeatherDatabase));
		Directory.CreateDirectory(dir);
		// The files are written out of order, yet dbds[0] comes out as 2023-12, so opening orders
		// the months by date.
		WriteMonth("2024-01", (1, new short[] { 5, 10 }), (3, new short[] { 60 }));
		WriteMonth("2023-12", (30, new short[] { 700, 705, 710 }), (31, new short[] { 1435, 1440 }));
	}

	public void Dispose()
	{
		CloseDatabaseFile(wdb);
		Marshal.FreeHGlobal((IntPtr)wdb);
		Directory.Delete(dir, true);
	}

	/// <summary>
	/// Records start at byte 212. Each day gets two summary slots of types 2 and 3 before its
	/// archive records of type 1. months[day] records where the day starts and how many records it
	/// holds.
	/// </summary>
	void WriteMonth(string name, params (int day, short[] times)[] days)
	{
		string file = Path.Combine(dir, name + ".wdb");
		File.WriteAllBytes(file, new byte[0]);
		IntPtr path = Marshal.StringToHGlobalAnsi(file);
		int fd = _open((sbyte*)path, 32770, 384);
		Marshal.FreeHGlobal(path);
		HeaderBlock header;
		InitHeader(&header);
		DataRecord r;
		// The header is written after the records because only then is nRecords known.
		_lseek(fd, 212, 0);
		foreach (var (day, times) in days)
		{
			header.months[day].firstRec = header.nRecords;
			header.months[day].numRec = (short)(times.Length + 2);
			for (int i = -2; i < times.Length; i++)
			{
				memset(&r, 0, 88);
				r.type = (sbyte)(i < 0 ? i + 4 : 1);
				r.record.wrd.wRecordDate = i < 0 ? (short)0 : times[i];
				_write(fd, &r, 88);
				header.nRecords++;
			}
		}
		WriteHeader(&header, fd);
		close(fd);
	}

	int Open(string path)
	{
		IntPtr p = Marshal.StringToHGlobalAnsi(path);
		int result = SetDatabasePath(wdb, (sbyte*)p);
		Marshal.FreeHGlobal(p);
		return result;
	}

	// "month/day/year Time hour:minute" of GetCurrentDate
	string Now()
	{
		DateTime d;
		Assert.True(GetCurrentDate(wdb, &d));
		return $"{d.wMonth}/{d.wDay}/{d.wYear} {d.Time} {d.wHour}:{d.wMinute:D2}";
	}

	string Dbd(int i)
	{
		ref DatabaseDescriptor d = ref wdb->dbds[i];
		// Each line reads month/year, the first..last physical record, and two slot counts.
		return $"{d.month}/{d.year} {d.firstRec}..{d.lastRec} {d.missing} {d.missed}";
	}

	[Fact]
	public void DatabaseOpensReadsAndWritesRecordsByNumber()
	{
		DataRecord rec;
		Assert.Equal(0, Open(dir));
		// The folder holds 9 + 7 = 16 physical records, and no file is open yet. missed counts
		// summary slots up to and including each file: 4, then 8. missing counts the slots before
		// each file: 0, then 4.
		Assert.Equal((2, 16, -1, -1), (wdb->nDatabases, wdb->nRecords, wdb->nOpenFile, wdb->nCurrentDatabase));
		Assert.Equal("12/2023 0..8 0 4", Dbd(0));
		Assert.Equal("1/2024 9..15 4 8", Dbd(1));
		Assert.Equal(7, WeatherDatabase_RecordsInLastBlock(wdb));

		// Reading physical 11 opens the 2024 file. The time is minutes since midnight, so 5 shows
		// as 0:05.
		Assert.Equal(0, ReadRecord(wdb, &rec, 11));
		Assert.Equal((1, 1), ((int)rec.type, wdb->nCurrentDatabase));
		Assert.Equal("1/1/2024 5 0:05", Now());
		Assert.Equal(0, ReadRecord(wdb, &rec, 5));
		// A summary slot read by number leaves Time at -1.
		Assert.Equal(2, rec.type);
		Assert.Equal("12/31/2023 -1 0:00", Now());

		// Logical 2 is the third archive record, 710.
		Assert.Equal(0, ReadLogicalRecord(wdb, &rec, 2));
		Assert.StartsWith("12/30/2023 710 ", Now());

		// Written while the other file is current, read back after closing.
		DataRecord changed = rec;
		changed.record.wrd.wRecordDate = 711;
		Assert.Equal(0, ReadRecord(wdb, &rec, 11));
		Assert.Equal(0, WriteRecord(wdb, &changed, 2));
		Assert.Equal(0, CloseDatabaseFile(wdb));
		Assert.Equal((-1, -1), (wdb->nOpenFile, wdb->nCurrentDatabase));
		Assert.Equal(0, ReadRecord(wdb, &rec, 4));
		Assert.Equal("12/30/2023 711 11:51", Now());
		Assert.Equal(0, ReadRecord(wdb, &rec, 3));
		Assert.Equal(705, rec.record.wrd.wRecordDate);
	}

	[Fact]
	public void ReadNextRecordWalksDaysToTheEndOfEachFile()
	{
		DataRecord rec;
		Assert.Equal(0, Open(dir + "/"));
		Assert.Equal(0, ReadRecord(wdb, &rec, 4));
		// The walk shows that 1440 minutes reads as midnight of the next day, and that summary
		// slots read this way show Time 0.
		Assert.Equal("12/30/2023 710 11:50", Now());
		string[] expected = { "2 12/31/2023 0 0:00", "3 12/31/2023 0 0:00", "1 12/31/2023 1435 23:55", "1 1/1/2024 0 0:00" };
		foreach (string e in expected)
		{
			Assert.Equal(0, ReadNextRecord(wdb, &rec));
			Assert.Equal(e, rec.type + " " + Now());
		}
		// -2 marks the end of the open file. Stepping does not cross into the next month.
		Assert.Equal(-2, ReadNextRecord(wdb, &rec));

		// The next file is reached by reading its record by number; day 2 has no records.
		Assert.Equal(0, ReadRecord(wdb, &rec, 12));
		expected = new[] { "2 1/3/2024 0 0:00", "3 1/3/2024 0 0:00", "1 1/3/2024 60 1:00" };
		foreach (string e in expected)
		{
			Assert.Equal(0, ReadNextRecord(wdb, &rec));
			Assert.Equal(e, rec.type + " " + Now());
		}
		Assert.Equal(-2, ReadNextRecord(wdb, &rec));
	}

	[Fact]
	public void LogicalNumbersSkipTheSummarySlots()
	{
		DataRecord rec;
		Assert.Equal(0, Open(dir));
		// A slot maps to the archive record after it.
		Assert.Equal(3, GetLogicalRecordNumber(wdb, 5));
		Assert.Equal(2, GetLogicalRecordNumber(wdb, 4));
		Assert.Equal(5, GetLogicalRecordNumber(wdb, 10));
		Assert.Equal(6, GetLogicalRecordNumber(wdb, 12));

		Assert.Equal(0, ReadLogicalRecord(wdb, &rec, 4));
		Assert.StartsWith("12/31/2023 1440 ", Now());
		Assert.Equal(0, ReadLogicalRecord(wdb, &rec, 7));
		Assert.StartsWith("1/3/2024 60 ", Now());
		// Logical records run 0..7 and physical records 0..15.
		Assert.Equal(-1, ReadLogicalRecord(wdb, &rec, 8));
		Assert.Equal(-1, ReadRecord(wdb, &rec, 16));

		Assert.Equal(-1, WriteRecord(wdb, &rec, 8));
	}

	[Fact]
	public void DayLookupsCoverDaysWithAndWithoutRecords()
	{
		Assert.Equal(0, Open(dir));
		// The count includes the two summary slots. Day 0, and a month with no file, give -1.
		Assert.Equal(4, GetDayRecordCount(wdb, 12, 31, 2023));
		Assert.Equal(0, GetDayRecordCount(wdb, 1, 2, 2024));
		Assert.Equal(-1, GetDayRecordCount(wdb, 1, 0, 2024));
		Assert.Equal(-1, GetDayRecordCount(wdb, 2, 1, 2024));

		DateTime d;
		int start = 0, end = 0;
		SetDate(&d, 1, 3, 2024);
		Assert.Equal(0, GetDayRecordRange(wdb, &d, &start, &end));
		Assert.Equal((13, 15), (start, end));
		SetDate(&d, 1, 2, 2024);
		Assert.Equal(0, GetDayRecordRange(wdb, &d, &start, &end));
		// For a day with no records, end comes out one below start, which makes the range empty.
		Assert.Equal((9, 8), (start, end));
		SetDate(&d, 2, 1, 2024);
		Assert.Equal(-1, GetDayRecordRange(wdb, &d, &start, &end));
	}

	[Fact]
	public void RemoveYearDeletesItsFilesAndRenumbers()
	{
		DataRecord rec;
		// The added November file holds 3 records, which shifts December to 3..11 with 2 slots
		// before it. Reading physical 2 leaves the November file open before the removal.
		WriteMonth("2023-11", (15, new short[] { 100 }));
		Assert.Equal(0, Open(dir));
		Assert.Equal("12/2023 3..11 2 6", Dbd(1));
		Assert.Equal(0, ReadRecord(wdb, &rec, 2));
		Assert.Equal(0, RemoveYear(wdb, 2023));
		Assert.Equal(new[] { "2024-01.wdb" }, Array.ConvertAll(Directory.GetFiles(dir), Path.GetFileName));
		// Both 2023 files are removed. The remaining file is renumbered from 0 and its slot counts
		// restart at 0 and 4.
		Assert.Equal((1, 7), (wdb->nDatabases, wdb->nRecords));
		Assert.Equal("1/2024 0..6 0 4", Dbd(0));
		Assert.Equal(0, ReadLogicalRecord(wdb, &rec, 0));
		Assert.StartsWith("1/1/2024 5 ", Now());

		// A failed open still resets the database count to 0.
		Assert.Equal(-1, Open(Path.Combine(dir, "none")));
		Assert.Equal(0, wdb->nDatabases);
	}
}

public unsafe class RainTests : IDisposable
{
	readonly RainDatabase* rdb = (RainDatabase*)Marshal.AllocHGlobal(sizeof(RainDatabase));

	public RainTests()
	{
		memset(rdb, 0, (uint)sizeof(RainDatabase));
		// Some calls here require bInDatabase to be set, as the last test shows.
		rdb->bInDatabase = 1;
	}

	public void Dispose()
	{
		CloseRainDatabase(rdb);
		Marshal.FreeHGlobal((IntPtr)rdb);
	}

	// January, then the same value for February..December.
	int Add(int year, float january, float others)
	{
		RainRecord r;
		r.year = year;
		r.rain[0] = january;
		for (int m = 1; m < 13; m++)
		{
			r.rain[m] = others;
		}
		return fih(rdb, &r);
	}

	string Stats(int month) => FormattableString.Invariant($"{fil(rdb, month):0.###} {fim(rdb, month):0.###} {fin(rdb, month):0.###}");

	[Fact]
	public void RainYearsAreKeptInOrderWithTheirStatistics()
	{
		Assert.Equal(0, Add(2022, 3, 1));
		Assert.Equal(0, Add(2020, 1, 2));
		Assert.Equal(0, Add(2021, -1, 0.5f));
		Assert.Equal(3, fip(rdb));
		// Years come back sorted by index whatever order they were added in, and an index past the
		// end gives -1.
		Assert.Equal((2020, 2021, 2022, -1), (fij(rdb, 0), fij(rdb, 1), fij(rdb, 2), fij(rdb, 3)));
		Assert.Equal((1, -1), (FindRainYear(rdb, 2021), FindRainYear(rdb, 2019)));
		// Year totals: 2020 1 + 11*2 = 23, 2022 3 + 11*1 = 14, 2021 has a missing month.
		Assert.Equal((23f, -1f, 14f), (GetMonthRain(rdb, 0, 12), GetMonthRain(rdb, 1, 12), GetMonthRain(rdb, 2, 12)));
		// Average, highest, lowest over the years with a value.
		Assert.Equal("2 3 1", Stats(0));
		// February has values 2, 0.5 and 1, so the average is 3.5 / 3 = 1.167. For totals, 2021 is
		// left out because its total is -1.
		Assert.Equal("1.167 2 0.5", Stats(1));
		Assert.Equal("18.5 23 14", Stats(12));

		// Filling the missing month: fig recomputes the totals and statistics.
		Assert.Equal(0, SetMonthRain(rdb, 1, 0, 5));
		Assert.Equal(0, fig(rdb));
		Assert.Equal(10.5f, GetMonthRain(rdb, 1, 12));
		Assert.Equal("3 5 1", Stats(0));
		Assert.Equal("15.833 23 10.5", Stats(12));

		// Removing 2020 leaves 2021 and 2022.
		Assert.Equal(-1, fii(rdb, 3));
		Assert.Equal(0, fii(rdb, 0));
		Assert.Equal((2, 2021), (fip(rdb), fij(rdb, 0)));
		Assert.Equal("4 5 3", Stats(0));
	}

	[Fact]
	public void MonthEditsClampAndKeepMissingMonths()
	{
		Add(2020, 1.2f, 1);
		Add(2021, 2, -1);
		WeatherDataObject wdo;
		SetDate(&wdo.wRecordDate, 1, 15, 2020);
		// Adding -1.5 to 1.2 stops at 0. A missing month stays -1, and a year not in the database
		// fails.
		Assert.Equal(0, AddMonthRain(rdb, &wdo, -1.5f));
		Assert.Equal(0f, GetMonthRain(rdb, 0, 0));
		Assert.Equal(0, AddMonthRain(rdb, &wdo, 0.25f));
		Assert.Equal(0.25f, GetMonthRain(rdb, 0, 0));
		SetDate(&wdo.wRecordDate, 2, 15, 2021);
		Assert.Equal(-1, AddMonthRain(rdb, &wdo, 1));
		Assert.Equal(-1f, GetMonthRain(rdb, 1, 1));
		SetDate(&wdo.wRecordDate, 2, 15, 2019);
		Assert.Equal(-1, AddMonthRain(rdb, &wdo, 1));
		Assert.Equal((-1, -1f, -1f), (SetMonthRain(rdb, 2, 0, 1), GetMonthRain(rdb, 0, 13), GetMonthRain(rdb, 2, 0)));

		// A month no year has: -1 in every statistic.
		Assert.Equal(0, SetMonthRain(rdb, 0, 1, -1));
		fig(rdb);
		Assert.Equal(-1f, GetMonthRain(rdb, 0, 12));
		Assert.Equal("-1 -1 -1", Stats(1));
	}

	[Fact]
	public void RainIsStoredInInchesUnderMillimetres()
	{
		int saved = dbq;
		// With millimetres selected, values are divided by 25.4 on the way in. The -1 marker is
		// stored as it is.
		dbq = 1;
		try
		{
			RainRecord r;
			r.year = 2020;
			for (int m = 0; m < 13; m++)
			{
				r.rain[m] = m == 1 ? -1 : 25.4f * (m + 1);
			}
			Assert.Equal(0, fih(rdb, &r));
			Assert.Equal((25.4f, -1f), (GetMonthRain(rdb, 0, 0), GetMonthRain(rdb, 0, 1)));
			Assert.Equal(25.4, fil(rdb, 0), 3);
			Assert.Equal(0, SetMonthRain(rdb, 0, 2, 127));
			dbq = 0;
			// Stored in inches: 25.4 mm is 1, 127 mm is 5; the caller's record keeps its millimetres.
			Assert.Equal((1f, -1f, 5f), (GetMonthRain(rdb, 0, 0), GetMonthRain(rdb, 0, 1), GetMonthRain(rdb, 0, 2)));
			Assert.Equal(1f, fil(rdb, 0));
			Assert.Equal(25.4f, r.rain[0]);
		}
		finally
		{
			dbq = saved;
		}
	}

	[Fact]
	public void CloseRainDatabaseNeedsAnOpenDatabase()
	{
		Add(2020, 1, 1);
		Add(2021, 1, 1);
		// Closing fails without bInDatabase and keeps the years. A successful close empties the
		// list, clears bLookedUp and nulls the storage pointer.
		rdb->bInDatabase = 0;
		Assert.Equal(-1, CloseRainDatabase(rdb));
		Assert.Equal(2, fip(rdb));
		rdb->bInDatabase = 1;
		rdb->bLookedUp = 1;
		Assert.Equal(0, CloseRainDatabase(rdb));
		Assert.Equal((0, 0), (fip(rdb), (int)rdb->bLookedUp));
		Assert.True(rdb->cRainLongs.pLongs == null);
	}
}
