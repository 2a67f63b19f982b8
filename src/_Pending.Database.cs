// TEMPORARY placeholders: delete each member when its real body lands elsewhere; delete the file at the end.
using System;
internal partial class Module1
{
	internal static unsafe int fgq(WeatherDatabase* wdb) { throw new NotImplementedException(); }
	internal static unsafe int fgr(WeatherDatabase* wdb, int recNo) { throw new NotImplementedException(); }
	internal static unsafe int fgs(WeatherDatabase* wdb, int recNo) { throw new NotImplementedException(); }
	internal static unsafe int fhg(WeatherDatabase* wdb, int month, int day, int year, bool create) { throw new NotImplementedException(); }
	internal static unsafe int fho(WeatherDatabase* wdb, int month, int year) { throw new NotImplementedException(); }
	internal static unsafe void fhu(RainRecordPtrs* ptrs) { throw new NotImplementedException(); }
	internal static unsafe int fhx(RainDatabase* rdb) { throw new NotImplementedException(); }
	internal static unsafe void fik(RainDatabase* rdb) { throw new NotImplementedException(); }
}
