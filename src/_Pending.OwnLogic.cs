// TEMPORARY placeholders: delete each member when its real body lands elsewhere; delete the file at the end.
using System;
internal partial class Module1
{
	internal static unsafe DataSet* dpo(DataSets* dataSets, int index) { throw new NotImplementedException(); }
	internal static unsafe DataVariable* dpi(DataSet* dataSet, int index) { throw new NotImplementedException(); }
	internal static unsafe DataListElement* dqd(DataList* list, int index) { throw new NotImplementedException(); }
	internal static unsafe DataList* dqv(DataSets* lists, short index) { throw new NotImplementedException(); }
	internal static unsafe sbyte* drc(DateTime* date, sbyte* s) { throw new NotImplementedException(); }
	internal static unsafe sbyte* fdc(short value, sbyte* s) { throw new NotImplementedException(); }
	internal static unsafe sbyte* fcz(float value, sbyte* s, bool threeDecimals) { throw new NotImplementedException(); }
	internal static unsafe sbyte* fcr(WeatherDataID id, sbyte* s, int manLen) { throw new NotImplementedException(); }
	internal static unsafe float ffu(WeatherDataObject* ptr, WeatherDataID id) { throw new NotImplementedException(); }
	internal static unsafe float ffx(WeatherDataObject* ptr, WeatherDataID id) { throw new NotImplementedException(); }
	internal static float fcg(float t, float rh) { throw new NotImplementedException(); }
	internal static float fcf(float t, float v) { throw new NotImplementedException(); }
	internal static float fch(float t, float v) { throw new NotImplementedException(); }
	internal static float fci(float t, float v) { throw new NotImplementedException(); }
	internal static unsafe void etq(DailySummary1Object* a) { throw new NotImplementedException(); }
	internal static unsafe void faj(DaylightSavingsCalc* a, DateTime* d, float zoneHours, bool useDst) { throw new NotImplementedException(); }
	internal static unsafe void eyq(PlotVariable* a) { throw new NotImplementedException(); }
	internal static unsafe int eyw(PlotVariable* a, float* val, int recNo, int* minDiff) { throw new NotImplementedException(); }
	internal static unsafe int exd(DaylightHours* a) { throw new NotImplementedException(); }
	internal static unsafe int exe(DaylightHours* a) { throw new NotImplementedException(); }
	internal static unsafe void exf(DaylightHours* a) { throw new NotImplementedException(); }
	internal static unsafe void exg(DaylightHours* a) { throw new NotImplementedException(); }
	internal static unsafe int ehg(MyDialogBox* a, HWND__* hWnd, uint message, uint wParam, int lParam) { throw new NotImplementedException(); }
	internal static unsafe void ehd(MyDialogBox* a) { throw new NotImplementedException(); }
	internal static unsafe void CenterWindow(HWND__* hWnd) { throw new NotImplementedException(); }
	internal static unsafe void ShowHelp(HWND__* hWnd, uint a, uint b) { throw new NotImplementedException(); }
}
