// TEMPORARY placeholders: delete each member when its real body lands elsewhere; delete the file at the end.
using System;
internal class WebDownload
{
	internal unsafe WebDownload(Station* station) { throw new NotImplementedException(); }
	internal void SetTimeandDateForLastRec(ushort date, ushort time) { throw new NotImplementedException(); }
	internal int DwnldWebData(ref System.IO.Stream stream) { throw new NotImplementedException(); }
	internal string GetErrorMsg() { throw new NotImplementedException(); }
	internal unsafe void LogErrorMsg(sbyte* message, sbyte* station) { throw new NotImplementedException(); }
}
namespace WeatherLink
{
	static partial class Module1
	{
		static internal int gLogMore;
		static internal bool stagingServer;
		static unsafe internal int SendIPHiLow2Packet(byte* hiLowBuffer, Station* pStation) { throw new NotImplementedException(); }
		static unsafe internal void OpenRenewWindow(bool modal, Station* pStation) { throw new NotImplementedException(); }
		static unsafe internal bool fjb(FTPProtocol* ftp, sbyte* dir) { throw new NotImplementedException(); }
	}
}
