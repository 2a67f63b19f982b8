// Writes one day of a station database, reads it back in metric units and sends a hi/low packet.
using System;
using System.IO;
using System.Runtime.InteropServices;
using static Module1;
using static WatchLinkWeatLinkService.Module1;

static unsafe class Program
{
	static void Main()
	{
		// A GUID-named folder under the temp path keeps runs apart; it is removed again at the
		// end.
		string folder = Path.Combine(Path.GetTempPath(), "example-station-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		global::DateTime day;
		ConstructDateTime(&day, 3, 15, 2024);
		// March 2024 holds day 15: its two summary slots, then three 30-minute archive records.
		HeaderBlock header;
		InitHeader(&header);
		// Two summary slots plus three archive records make 5. fgq takes lastRec from
		// header.nRecords and counts two slots for each day whose numRec is above zero, so both
		// counts must match what is written below.
		header.nRecords = header.months[15].numRec = 5;
		byte* summary = stackalloc byte[sizeof(DailySummaryObject)];
		evq((DailySummaryObject*)summary, &day);
		// fgq accepts only this name form: 11 characters, a dash at index 4 and a month from 1 to
		// 12.
		using (var file = File.Create(Path.Combine(folder, "2024-03.wdb")))
		{
			void Write(void* data, int length)
			{
				var bytes = new byte[length];
				Marshal.Copy((IntPtr)data, bytes, 0, length);
				file.Write(bytes, 0, length);
			}
			Write(&header, sizeof(HeaderBlock));
			// Each summary slot is written like a record, 88 bytes from offset 28; the second
			// slot's bytes start 116 bytes further in.
			Write(summary + 28, 88);
			Write(summary + 116 + 28, 88);
			short[] temperature = { 412, 405, 388 }, humidity = { 820, 845, 870 }, wind = { 52, 96, 143 };
			for (int i = 0; i < 3; i++)
			{
				WeatherDataObject w;
				InitWeatherData(&w);
				SetArchivePeriod(&w, 30);
				// For i = 0, 1, 2 this gives record times 30, 60 and 90.
				SetRecordTime(&w, (short)(30 * (i + 1)));
				w.outTemp = temperature[i]; w.outHum = humidity[i]; w.windSpeed = wind[i];
				// A stored record is the type byte at 28 and the 87 bytes after it.
				Write((byte*)&w + 28, 88);
			}
		}
		var wdb = (WeatherDatabase*)Marshal.AllocHGlobal(sizeof(WeatherDatabase));
		// AllocHGlobal does not clear memory, so the database is zeroed before SetDatabasePath
		// fills it in.
		memset(wdb, 0, (uint)sizeof(WeatherDatabase));
		int opened = SetDatabasePath(wdb, (sbyte*)Marshal.StringToHGlobalAnsi(folder));
		Console.WriteLine($"Opened {folder}: {opened}, {wdb->nDatabases} monthly file, {wdb->nRecords} records");
		int first, last;
		GetDayRecordRange(wdb, &day, &first, &last);
		dbd = 1; dai = 2; // Celsius, km/h
		DataRecord record;
		for (int n = first; n <= last; n++)
		{
			// The first record is read by its number and the rest in sequence; a failed read, or a
			// record whose type byte isn't 1, is skipped.
			if ((n == first ? ReadRecord(wdb, &record, n) : ReadNextRecord(wdb, &record)) != 0 || record.type != 1)
			{
				continue;
			}
			global::DateTime when;
			GetCurrentDate(wdb, &when);
			WeatherDataObject w;
			// The 88 stored bytes go back to offset 28 of w, the same place they were written
			// from.
			memmove((byte*)&w + 28, &record, 88);
			float thw = CalcThwIndex(fbe(w.outTemp, true), fbj(w.outHum), fbt(w.windSpeed, true));
			Console.WriteLine($"{when.wMonth:00}/{when.wDay:00}/{when.wYear} {when.wHour:00}:{when.wMinute:00}  {fbe(w.outTemp, false):0.0} C  humidity {fbj(w.outHum):0.0} %  wind {fbt(w.windSpeed, false):0.0} km/h  THW {fbe(thw):0.0} C");
		}
		CloseDatabaseFile(wdb);
		// The database is closed first, because on Windows an open file stops Directory.Delete.
		Directory.Delete(folder, true);
		// The station's MAC (@1915..1917) and name (@179) identify it to the station service.
		var station = (byte*)Marshal.AllocHGlobal(sizeof(Station));
		memset(station, 0, (uint)sizeof(Station));
		strcpy((sbyte*)station + 179, (sbyte*)Marshal.StringToHGlobalAnsi("Example station"));
		station[1915] = 0x12; station[1916] = 0x34; station[1917] = 0x56;
		station[1924] = station[1925] = 1;
		byte* hiLow = stackalloc byte[349];
		memset(hiLow, 255, 349);
		int sent = WeatherLink.Module1.SendIPHiLowPacket(hiLow, (Station*)station);
		Console.WriteLine($"Hi/low packet sent: {sent}; upload flags now {station[1924]}/{station[1925]}; renew window opened: {station[1932] == 1}");
	}
}
