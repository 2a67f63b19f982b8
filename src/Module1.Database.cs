using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Scans the folder szPath for the monthly files YYYY-MM.wdb and lists them by date in dbds.
	/// Physical numbers run on from file to file, so a file's records are firstRec..lastRec;
	/// missing counts the summary slots (two per day with records) of all earlier files and missed
	/// adds this file's own. Leaves no file open. -1 when the folder or one of its files cannot be
	/// read.
	/// </summary>
	internal static unsafe int fgq(WeatherDatabase* wdb)
	{
		CloseDatabaseFile(wdb);
		wdb->nCurrentDatabase = -1;
		wdb->nOpenFile = -1;
		wdb->recordLength = 88;
		wdb->nDatabases = 0;
		wdb->nRecords = 0;
		string[] files;
		try
		{
			files = Directory.GetFiles(new string(wdb->szPath), "*.wdb");
		}
		catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
		{
			return -1;
		}
		// Each file becomes year * 100 + month, which sorts by date.
		List<int> months = new List<int>();
		foreach (string file in files)
		{
			string name = Path.GetFileName(file);
			int year;
			int month;
			if (name.Length == 11 && name[4] == '-' && name.EndsWith(".wdb", StringComparison.Ordinal)
				&& int.TryParse(name.Substring(0, 4), out year) && int.TryParse(name.Substring(5, 2), out month)
				&& month >= 1 && month <= 12)
			{
				months.Add(year * 100 + month);
			}
		}
		months.Sort();
		HeaderBlock header;
		int nRecords = 0;
		short slots = 0;
		int count = 0;
		foreach (int yearMonth in months)
		{
			if (count == DatabaseDescriptors.Count)
			{
				break;
			}
			// _O_RDONLY | _O_BINARY
			int fd = OpenMonthFile(wdb, yearMonth % 100, yearMonth / 100, 32768);
			if (fd == -1)
			{
				return -1;
			}
			int read = ReadHeader(&header, fd);
			close(fd);
			if (read != 212)
			{
				return -1;
			}
			ref DatabaseDescriptor dbd = ref wdb->dbds[count];
			dbd.month = (short)(yearMonth % 100);
			dbd.year = (short)(yearMonth / 100);
			dbd.firstRec = (short)nRecords;
			dbd.lastRec = nRecords + header.nRecords - 1;
			dbd.missing = slots;
			for (int day = 1; day <= 31; day++)
			{
				if (header.months[day].numRec > 0)
				{
					slots += 2;
				}
			}
			dbd.missed = slots;
			nRecords += header.nRecords;
			count++;
		}
		wdb->nDatabases = count;
		wdb->nRecords = nRecords;
		return 0;
	}

	/// <summary>
	/// Makes the file holding the physical record number current; -1 when no file holds it.
	/// </summary>
	internal static unsafe int fgr(WeatherDatabase* wdb, int recNo)
	{
		for (int i = 0; i < wdb->nDatabases; i++)
		{
			if (recNo >= wdb->dbds[i].firstRec && recNo <= wdb->dbds[i].lastRec)
			{
				return OpenDatabase(wdb, i);
			}
		}
		return -1;
	}

	/// <summary>
	/// Makes the file holding the logical record number current; -1 when no file holds it.
	/// </summary>
	internal static unsafe int fgs(WeatherDatabase* wdb, int recNo)
	{
		for (int i = 0; i < wdb->nDatabases; i++)
		{
			if (recNo >= wdb->dbds[i].firstRec - wdb->dbds[i].missing && recNo <= wdb->dbds[i].lastRec - wdb->dbds[i].missed)
			{
				return OpenDatabase(wdb, i);
			}
		}
		return -1;
	}

	/// <summary>
	/// Makes the month's file current and returns the physical number of the day's first summary
	/// slot; a day without records or outside 1..31 gives the month's first record. -1 when the
	/// month has no file. Creating a missing month (create) is not done: every caller passes false.
	/// </summary>
	internal static unsafe int fhg(WeatherDatabase* wdb, int month, int day, int year, bool create)
	{
		for (int i = 0; i < wdb->nDatabases; i++)
		{
			if (wdb->dbds[i].month == month && wdb->dbds[i].year == year)
			{
				if (OpenDatabase(wdb, i) == -1)
				{
					return -1;
				}
				if (day < 1 || day > 31)
				{
					return wdb->dbds[i].firstRec;
				}
				return wdb->dbds[i].firstRec + wdb->header.months[day].firstRec;
			}
		}
		return -1;
	}

	/// <summary>
	/// Deletes the month's file, closing it first when it is current, and rescans the folder.
	/// </summary>
	internal static unsafe int fho(WeatherDatabase* wdb, int month, int year)
	{
		for (int i = 0; i < wdb->nDatabases; i++)
		{
			if (wdb->dbds[i].month == month && wdb->dbds[i].year == year)
			{
				if (wdb->nCurrentDatabase == i)
				{
					CloseDatabaseFile(wdb);
				}
				IntPtr path = MonthFilePath(wdb, month, year);
				int deleted = DeleteFile((sbyte*)path);
				Marshal.FreeHGlobal(path);
				if (deleted == 0)
				{
					return -1;
				}
				return fgq(wdb);
			}
		}
		return -1;
	}

	/// <summary>
	/// Closes the current file and opens dbds[index] read-write with its header in wdb->header.
	/// </summary>
	private static unsafe int OpenDatabase(WeatherDatabase* wdb, int index)
	{
		if (wdb->nCurrentDatabase == index)
		{
			return 0;
		}
		CloseDatabaseFile(wdb);
		int fd = OpenMonthFile(wdb, wdb->dbds[index].month, wdb->dbds[index].year, 32770);
		if (fd == -1)
		{
			return -1;
		}
		if (ReadHeader(&wdb->header, fd) != 212)
		{
			close(fd);
			return -1;
		}
		wdb->nCurrentDatabase = index;
		wdb->nOpenFile = fd;
		wdb->recordLength = 88;
		return 0;
	}

	private static unsafe int OpenMonthFile(WeatherDatabase* wdb, int month, int year, int flags)
	{
		IntPtr path = MonthFilePath(wdb, month, year);
		int fd = _open((sbyte*)path, flags, 384);
		Marshal.FreeHGlobal(path);
		return fd;
	}

	/// <summary>
	/// szPath/YYYY-MM.wdb as an ANSI string the caller frees with Marshal.FreeHGlobal.
	/// </summary>
	private static unsafe IntPtr MonthFilePath(WeatherDatabase* wdb, int month, int year)
	{
		return Marshal.StringToHGlobalAnsi(Path.Combine(new string(wdb->szPath), year.ToString("D4") + "-" + month.ToString("D2") + ".wdb"));
	}
}
