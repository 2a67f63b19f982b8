/*
 * Declares the byte layouts through which the program's records, database headers, descriptor
 * tables and growing arrays are read in place, plus sized but fieldless structs for blocks reached
 * by pointer and byte offset. DateTime is nested at fixed offsets in WeatherDataObject,
 * DataRecordObject and WeatherDatabase. DataRecord puts a type byte before the 87-byte
 * DataRecordUnion, and HeaderBlock ends in the DayIndexes table. WeatherDatabase places
 * HeaderBlock, DatabaseDescriptors, counters, a path buffer, a DataRecord pointer and a Longs
 * array at fixed offsets. DayIndexes and DatabaseDescriptors return refs into their fixed buffers,
 * so entries are read and written in place.
 */
using System.Runtime.InteropServices;

// Layouts of the program's records and blocks as the code reads them in a 32-bit process:
// pointers take 4 bytes and each offset below is one that a member reads or writes.

[StructLayout(LayoutKind.Explicit, Size = 24)]
internal struct DateTime
{
	/// <summary>
	/// Time holds the minutes since midnight (the tests read 1425 for 23:45), and wHour, wMinute
	/// and wSecond hold the split form. Bytes 2, 3 and 23 belong to no field. The tests see bValid
	/// 1 after a valid SetDate and 0 after a zero or negative one. Being global, this struct hides
	/// System.DateTime, which must then be written in full.
	/// </summary>
	[FieldOffset(0)] internal short Time;
	[FieldOffset(4)] internal int lReserved;
	[FieldOffset(8)] internal short wHour;
	[FieldOffset(10)] internal short wMinute;
	[FieldOffset(12)] internal short wSecond;
	[FieldOffset(14)] internal short wReserved;
	[FieldOffset(16)] internal short wMonth;
	[FieldOffset(18)] internal short wDay;
	[FieldOffset(20)] internal short wYear;
	[FieldOffset(22)] internal sbyte bValid;
}

/// <summary>
/// A record in memory: vtable, date, then the type byte and the 87 stored bytes in the order
/// InitWeatherData sets them. The type byte and those 87 bytes are what a DataRecord holds.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 116)]
internal unsafe struct WeatherDataObject
{
	/// <summary>
	/// vtable takes the first 4 bytes, so the date starts at 4 and its 24 bytes end at 28, where
	/// arcType begins.
	/// </summary>
	[FieldOffset(0)] internal int vtable;
	[FieldOffset(4)] internal DateTime wRecordDate;
	/// <summary>
	/// The 87 bytes from arcPer at 29 run to 29 + 87 = 116, which is the struct's size.
	/// </summary>
	[FieldOffset(28)] internal sbyte arcType;
	[FieldOffset(29)] internal sbyte arcPer;
	[FieldOffset(30)] internal sbyte bHardwareType;
	[FieldOffset(31)] internal sbyte bTxFlags;
	/// <summary>
	/// recordTime sits at 32, which is byte 3 of the 87, the same place where WeatherRecordData
	/// reads the record's time.
	/// </summary>
	[FieldOffset(32)] internal short recordTime;
	[FieldOffset(34)] internal short outTemp;
	[FieldOffset(36)] internal short highTemp;
	[FieldOffset(38)] internal short lowTemp;
	[FieldOffset(40)] internal short inHum;
	[FieldOffset(42)] internal short outHum;
	[FieldOffset(44)] internal short windSpeed;
	[FieldOffset(46)] internal short appWindSpeed;
	[FieldOffset(48)] internal short hourlyRain;
	[FieldOffset(50)] internal short barometer;
	[FieldOffset(52)] internal short dewPoint;
	[FieldOffset(54)] internal short windChill;
	[FieldOffset(56)] internal sbyte avgTemp;
	[FieldOffset(57)] internal sbyte windDir;
	[FieldOffset(58)] internal short varipak;
	[FieldOffset(60)] internal short highAppWindSpeed;
	[FieldOffset(62)] internal short highAppWindDir;
	[FieldOffset(64)] internal sbyte highOutDewPoint;
	[FieldOffset(65)] internal sbyte lowOutDewPoint;
	[FieldOffset(66)] internal sbyte bReserved;
	/// <summary>
	/// bET is unsigned, so it holds 0 to 255, where the single-byte sbyte fields hold -128 to 127.
	/// </summary>
	[FieldOffset(67)] internal byte bET;
	[FieldOffset(68)] internal short monthRain;
	/// <summary>
	/// The fixed arrays follow without gaps: 70 + 7 = 77, 77 + 7 = 84, 84 + 6 * 2 = 96, then 102,
	/// 108 and 112, and 112 + 4 = 116.
	/// </summary>
	[FieldOffset(70)] internal fixed sbyte extraValues1[7];
	[FieldOffset(77)] internal fixed sbyte extraValues2[7];
	[FieldOffset(84)] internal fixed short sunHours[6];
	[FieldOffset(96)] internal fixed sbyte soilTemp[6];
	[FieldOffset(102)] internal fixed sbyte leafTemp[6];
	[FieldOffset(108)] internal fixed sbyte extraHumidities[4];
	[FieldOffset(112)] internal fixed sbyte extraTemp[4];
}

/// <summary>
/// Declares only the date, at offset 4 as in WeatherDataObject and within the same 116 bytes, so
/// either block's date reads through this layout.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 116)]
internal struct DataRecordObject
{
	[FieldOffset(4)] internal DateTime wRecordDate;
}

/// <summary>
/// The 87 stored bytes of an archive record; the record's time is the short at 3.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 87)]
internal struct WeatherRecordData
{
	/// <summary>
	/// Explicit layout lets this short sit at the odd offset 3. Inside a DataRecord, whose record
	/// starts at 1, it falls at byte 4 of the 88.
	/// </summary>
	[FieldOffset(3)] internal short wRecordDate;
}

[StructLayout(LayoutKind.Explicit, Size = 87)]
internal struct DataRecordUnion
{
	/// <summary>
	/// The one member fills all 87 bytes, so the union adds no size of its own.
	/// </summary>
	[FieldOffset(0)] internal WeatherRecordData wrd;
}

/// <summary>
/// One 88-byte record of a database file: 1 archive record, 2 and 3 the two summary slots of a day.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 88)]
internal struct DataRecord
{
	/// <summary>
	/// type at 0 plus the 87-byte record from 1 gives 1 + 87 = 88, the declared size, with no
	/// padding.
	/// </summary>
	[FieldOffset(0)] internal sbyte type;
	[FieldOffset(1)] internal DataRecordUnion record;
}

/// <summary>
/// Pack = 1 keeps the int right after the short, making an entry 2 + 4 = 6 bytes. With default
/// packing, firstRec would move to offset 4 and each entry would take 8, putting every entry after
/// the first at the wrong bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct DayIndex
{
	internal short numRec;
	internal int firstRec;
}

/// <summary>
/// Day entries 0..31 of a header, 6 bytes each; entry n is day n of the month.
/// </summary>
internal unsafe struct DayIndexes
{
	private fixed byte entries[192];

	internal ref DayIndex this[int index]
	{
		get
		{
			fixed (byte* first = entries)
			{
				// Views the buffer as DayIndex entries, so entry n starts at byte 6 * n (day 31 at
				// 186). Nothing checks index, so the caller keeps it within 0 to 31.
				return ref ((DayIndex*)first)[index];
			}
		}
	}
}

/// <summary>
/// Pack = 1 places the 16-byte prefix, the 4-byte count and the 192-byte table back to back: 16 + 4
/// + 192 = 212, so months starts at offset 20.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 212)]
internal unsafe struct HeaderBlock
{
	internal fixed sbyte szPrefix[16];
	internal int nRecords;
	internal DayIndexes months;
}

[StructLayout(LayoutKind.Explicit, Size = 16)]
internal struct DatabaseDescriptor
{
	[FieldOffset(0)] internal short month;
	[FieldOffset(2)] internal short year;
	[FieldOffset(4)] internal short missing;
	[FieldOffset(6)] internal short missed;
	/// <summary>
	/// Bytes 8 and 9 belong to no field. firstRec is a 2-byte short at 10, while lastRec is a
	/// 4-byte int at 12 that ends at 16.
	/// </summary>
	[FieldOffset(10)] internal short firstRec;
	[FieldOffset(12)] internal int lastRec;
}

/// <summary>
/// The monthly files of a database folder, 306 entries of 16 bytes.
/// </summary>
internal unsafe struct DatabaseDescriptors
{
	internal const int Count = 306;

	/// <summary>
	/// Count * 16 = 4896 bytes, so in WeatherDatabase the field after dbds, which starts at 212,
	/// sits at 212 + 4896 = 5108.
	/// </summary>
	private fixed byte entries[Count * 16];

	internal ref DatabaseDescriptor this[int index]
	{
		get
		{
			fixed (byte* first = entries)
			{
				// Entry n starts at byte 16 * n. index is not checked, so it must stay within 0 to
				// 305.
				return ref ((DatabaseDescriptor*)first)[index];
			}
		}
	}
}

/// <summary>
/// A growing array: storage @0, capacity @4, count @16. Pointers and RainRecordPtrs share it.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 20)]
internal unsafe struct Longs
{
	/// <summary>
	/// pLongs sits at 0 and nAllocated at 4, then bytes 8 to 15 carry no field before nLongs at 16;
	/// 16 + 4 = 20 is the size.
	/// </summary>
	[FieldOffset(0)] internal int* pLongs;
	[FieldOffset(4)] internal int nAllocated;
	[FieldOffset(16)] internal int nLongs;
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct Pointers
{
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct RainRecordPtrs
{
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct DateList
{
}

[StructLayout(LayoutKind.Explicit, Size = 5444)]
internal unsafe struct WeatherDatabase
{
	[FieldOffset(0)] internal HeaderBlock header;
	[FieldOffset(212)] internal DatabaseDescriptors dbds;
	/// <summary>
	/// The four-byte counters fill 5108 to 5132. bKeeper takes 5132 and bytes 5133 to 5135 carry no
	/// field, so curDate's 24 bytes run from 5136 to 5160, where szPath begins.
	/// </summary>
	[FieldOffset(5108)] internal int nCurrentDatabase;
	[FieldOffset(5112)] internal int nRecords;
	[FieldOffset(5116)] internal int nOpenFile;
	[FieldOffset(5120)] internal int recordLength;
	[FieldOffset(5124)] internal int nMonthIndex;
	[FieldOffset(5128)] internal int nDatabases;
	[FieldOffset(5132)] internal sbyte bKeeper;
	[FieldOffset(5136)] internal DateTime curDate;
	/// <summary>
	/// szPath runs to 5160 + 260 = 5420, where pDataRecord starts.
	/// </summary>
	[FieldOffset(5160)] internal fixed sbyte szPath[260];
	/// <summary>
	/// pDataRecord takes the 4 bytes from 5420 to 5424. An 8-byte pointer would overlap
	/// cRecordLongs, whose 20 bytes end at 5444, the struct's size.
	/// </summary>
	[FieldOffset(5420)] internal DataRecord* pDataRecord;
	[FieldOffset(5424)] internal Longs cRecordLongs;
}

[StructLayout(LayoutKind.Explicit, Size = 332)]
internal unsafe struct RainDatabase
{
	/// <summary>
	/// cRainLongs fills 0 to 20, the two flag bytes take 20 and 21, and bytes 22 to 175 belong to
	/// no field. Each float table is 13 * 4 = 52 bytes, so the tables start at 176, 228 and 280,
	/// and the last ends at 332, the size.
	/// </summary>
	[FieldOffset(0)] internal Longs cRainLongs;
	[FieldOffset(20)] internal sbyte bInDatabase;
	[FieldOffset(21)] internal sbyte bLookedUp;
	[FieldOffset(176)] internal fixed float average[13];
	[FieldOffset(228)] internal fixed float highest[13];
	[FieldOffset(280)] internal fixed float lowest[13];
}

[StructLayout(LayoutKind.Sequential, Size = 56)]
internal unsafe struct RainRecord
{
	/// <summary>
	/// The 4 bytes of year plus 13 * 4 = 52 bytes of rain make the 56-byte size with no padding.
	/// </summary>
	internal int year;
	internal fixed float rain[13];
}

/// <summary>
/// Holds the SunriseSunset whose time settings the dialog edits and a working copy of them.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal unsafe struct DaylightHours
{
	/// <summary>
	/// Sequential layout with no Size places the 8-byte dialog at 0, the 4-byte pointer at 8, the
	/// float at 12 and the three bytes at 16 to 18. A 32-bit process pads the whole to 20.
	/// </summary>
	internal MyDialogBox dialog;
	internal SunriseSunset* pSunriseSunset;
	internal float zoneHours;
	internal byte useDst;
	internal byte manualDst;
	internal byte manualMode;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
internal struct MyDialogBox
{
}

/// <summary>
/// Station declares no fields; its bytes are read by offset, as WebDownload reads the three MAC
/// bytes at 1915 to 1917, which lie inside these 1936 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 1936)]
internal struct Station
{
}

[StructLayout(LayoutKind.Sequential, Size = 2392)]
internal struct BulletinData
{
}

[StructLayout(LayoutKind.Sequential, Size = 1264)]
internal struct DatabaseConverter
{
}

[StructLayout(LayoutKind.Sequential, Size = 208)]
internal struct HeaderBlock5_1
{
}

[StructLayout(LayoutKind.Sequential, Size = 56)]
internal struct WeatherRecord5_1
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct PalmDatabaseImporter
{
}

[StructLayout(LayoutKind.Sequential, Size = 378)]
internal struct DailySummaryObject
{
}

[StructLayout(LayoutKind.Sequential, Size = 118)]
internal struct DailySummary1Object
{
}

[StructLayout(LayoutKind.Sequential, Size = 118)]
internal struct DailySummary2Object
{
}

[StructLayout(LayoutKind.Sequential, Size = 644)]
internal struct PlotVariable
{
}

/// <summary>
/// PlotVariable's 644 bytes plus 366 four-byte slots: 644 + 1464 = 2108.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 644 + 4 * 366)]
internal struct SumVariable
{
}

/// <summary>
/// 12 bytes more than SumVariable before the same 366 slots: 656 + 1464 = 2120.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 656 + 4 * 366)]
internal struct HiLowVariable
{
}

[StructLayout(LayoutKind.Sequential, Size = 1348)]
internal struct DaylightSavingsCalc
{
}

/// <summary>
/// 76 bytes more than DaylightSavingsCalc's 1348, 1424 in all.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 76 + 1348)]
internal struct SunriseSunset
{
}

[StructLayout(LayoutKind.Sequential, Size = 72)]
internal struct SolarValuesTag
{
}

[StructLayout(LayoutKind.Sequential, Size = 68)]
internal struct DataVariable
{
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct DataSet
{
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
internal struct DataSets
{
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct DataListElement
{
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
internal struct DataList
{
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
internal struct DataLists
{
}

[StructLayout(LayoutKind.Sequential, Size = 672)]
internal struct BulletinTextPanel
{
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
internal struct ExpModInfo_Tag
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct FTPProtocol
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
internal struct _SECURITY_ATTRIBUTES
{
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
internal struct tagMSG
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
internal struct WeatherDataIDTag
{
}

/// <summary>
/// With no fields and no Size, each of these takes 1 byte, so they serve as pointer targets whose
/// contents are not laid out here.
/// </summary>
internal struct HWND__ { }
internal struct HDC__ { }
internal struct Browser { }
internal struct FileBrowser { }
internal struct DataBrowser { }
internal struct MyMDIChildWindow { }
internal struct SummaryLabel { }
internal struct AbstractBulletinPanel { }
internal struct AbstractBar { }
internal struct RealTimeWindow { }
internal struct EventClass { }
internal struct CommandPtrs { }
internal struct ModuleInfo { }
internal struct InternetProtocol { }
internal struct DialInternet { }
internal struct DialSetupDialog { }

/// <summary>
/// Members count from 0, so SPANminutes is 0 and SPANall is 13. Inserting a member would renumber
/// every one after it.
/// </summary>
internal enum PlotSpan
{
	SPANminutes,
	SPANhourly,
	SPANoctant,
	SPANquadrant,
	SPANdaily,
	SPANsemiweekly,
	SPANweekly,
	SPANbiweekly,
	SPANmonthly,
	SPANbimonthly,
	SPANquarterly,
	SPANsemiannual,
	SPANyearly,
	SPANall
}

internal enum WeatherDataID
{
	WEATHER_ID_OUTSIDE_TEMP_CODE,
	WEATHER_ID_INSIDE_TEMP_CODE,
	WEATHER_ID_OUTSIDE_HUM_CODE,
	WEATHER_ID_INSIDE_HUM_CODE,
	WEATHER_ID_WIND_SPEED_CODE,
	WEATHER_ID_WIND_DIR_CODE,
	WEATHER_ID_RAIN_CODE,
	WEATHER_ID_RAIN_RATE_CODE,
	WEATHER_ID_WIND_GUST_SPEED_CODE,
	WEATHER_ID_HEAT_INDEX_CODE,
	WEATHER_ID_WIND_CHILL_CODE,
	WEATHER_ID_CORRECTED_BAR_CODE,
	WEATHER_ID_SOIL_MOISTURE_1_CODE,
	WEATHER_ID_SOIL_MOISTURE_2_CODE,
	WEATHER_ID_SOIL_MOISTURE_3_CODE,
	WEATHER_ID_SOIL_MOISTURE_4_CODE,
	WEATHER_ID_LEAF_WETNESS_1_CODE,
	WEATHER_ID_LEAF_WETNESS_2_CODE,
	WEATHER_ID_LEAF_WETNESS_3_CODE,
	WEATHER_ID_LEAF_WETNESS_4_CODE
}

internal enum DataVariableStrings
{
	Name,
	Abbreviation,
	Description,
	Units
}

internal enum DataVariableColors
{
	Plot,
	Fill,
	High,
	Low
}

/// <summary>
/// An enum with no members still holds any int cast into it, and its default is 0.
/// </summary>
internal enum DailySummary1TimeValues
{
}

internal enum DailySummary2TimeValues
{
}

namespace std
{
	// A 32-bit std::string: 16-byte buffer or pointer @0, size @16, capacity @20.
	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct bf { }

	// Lists: head node @0, size @4. Nodes: next @0, prev @4, value @8.
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct eb { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ej { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct fz { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct gh { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct gb { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct gk { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct gn { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct gw { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ei { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct gg { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct gj { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct gv { }

	// Iterators: the node pointer @0.
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ea { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ec { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct fv { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct fw { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct fy { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct ga { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct gc { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct gm { }
	[StructLayout(LayoutKind.Sequential, Size = 4)] internal struct gq { }

	// Vectors: begin @0, end @4, end of storage @8.
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ed { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ee { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ef { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct ex { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct go { }
	[StructLayout(LayoutKind.Sequential, Size = 12)] internal struct gp { }

	// Allocators and tags.
	internal struct ek { }
	internal struct el { }
	internal struct em { }
	internal struct ey { }
	internal struct lk { }
	internal struct ll { }
	internal struct lm { }
	internal struct _Container_base0 { }
	internal struct _Scalar_ptr_iterator_tag { }
	internal struct _Ignore { }

	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Container_proxy { }
	[StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Iterator_base12 { }
}
