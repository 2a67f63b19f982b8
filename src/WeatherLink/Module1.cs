/*
 * Gathers the program's helper routines in one static class: logging to messages.log, rain
 * database accessors, WinINet FTP transfers, and HTTP PUT uploads of fixed-size binary packets.
 * Rain values pass through a 25.4 factor whenever dbq is nonzero: fih divides when storing and
 * fil, fim and fin multiply when reading. The packet builders read station and bulletin memory at
 * fixed byte offsets and send the result to the URL from GetServerURL, which the stagingServer
 * field selects. A reply containing "Account Inactive" clears the station's upload flags and opens
 * the renew window once. Any other reply except "0\n#WL*\n", and any exception, is logged under
 * the station name at byte 179 (time-outs only when gLogMore is nonzero). SendIPHiLowPacket sends
 * packet 1, then packet 2 only while fny reports the second flag set.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security;
using static Module1;
 
namespace WeatherLink
{
	static partial class Module1
	{
		/// <summary>
		/// C runtime imports used on raw ANSI buffers. SuppressUnmanagedCodeSecurity skips the
		/// security stack walk on each call.
		/// </summary>
		[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
		extern static internal unsafe uint strlen(sbyte* p0);
		[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
		extern static internal unsafe void* memcpy(void* p0, void* p1, uint p2);
		[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
		extern static internal unsafe void* malloc(uint p0);
		// Nonzero also logs the timed-out errors of the uploads.
		static internal int gLogMore;
		// Sends to the staging host of GetServerURL instead of the live one.
		static internal bool stagingServer;
		/// <summary>
		/// Appends a dated line "station: text" to messages.log in the current directory.
		/// </summary>
		static unsafe internal int LogMessage(sbyte* p0, sbyte* p1)
		{
			// p1 (the station name) comes first and p0 (the text) second, in local time. The
			// relative file name resolves against whatever the current directory is at call time.
			var line = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + new string(p1) + ": " + new string(p0);
			System.IO.File.AppendAllText("messages.log", line + Environment.NewLine);
			return 0;
		}
		/// <summary>
		/// Logs the system message of an error code.
		/// </summary>
		static unsafe internal int LogMessage(uint p0, sbyte* p1)
		{
			// The Win32Exception message text for the code is copied into unmanaged ANSI memory so
			// the pointer overload can log it, then freed right after.
			var message = (sbyte*)(Marshal.StringToHGlobalAnsi(new System.ComponentModel.Win32Exception((int)p0).Message).ToPointer());
			var result = LogMessage(message, p1);
			Marshal.FreeHGlobal(new IntPtr(message));
			return result;
		}
		/// <summary>
		/// WinINet calls that return nonzero on success. Both take the connection handle kept in an
		/// FTPProtocol block.
		/// </summary>
		[DllImport("wininet.dll"), SuppressUnmanagedCodeSecurity]
		extern static internal unsafe int FtpPutFileA(void* p0, sbyte* p1, sbyte* p2, uint p3, uint p4);
		[DllImport("wininet.dll"), SuppressUnmanagedCodeSecurity]
		extern static internal unsafe int FtpGetFileA(void* p0, sbyte* p1, sbyte* p2, int p3, uint p4, uint p5, uint p6);
		/// <summary>
		/// True while the station's second upload flag is set; an inactive account clears it.
		/// </summary>
		static unsafe internal bool fny(Station* p0)
		{
			// SendIPHiLowPacket sends SendIPHiLow2Packet only while this byte is nonzero. An
			// "Account Inactive" reply writes 0 here.
			return ((byte*)(p0))[1925] != 0;
		}
		/// <summary>
		/// Calls UpdateYearRain for every index from 0 to fip - 1, then fhx and then fhu, and
		/// always returns 0. With a count of 0 only the last two calls run.
		/// </summary>
		static unsafe internal int fig(RainDatabase* database)
		{
			for (var index = 0; ((uint)index) < ((uint)fip(database)); index++) {
				UpdateYearRain(database, index);
			}
			fhx(database);
			fhu((RainRecordPtrs*)(database));
			var result = 0;
			return result;
		}
		static unsafe internal int fih(RainDatabase* database, RainRecord* r)
		{
			// Stores a private 56-byte copy of r, so the caller's record is left untouched
			// whatever the dbq setting.
			var record = (RainRecord*)(malloc(56u));
			int result;
			if (record == null) {
				result =  -1;
			} else {
				memcpy((void*)(record), (void*)(r), 56u);
				// Only when dbq is exactly 1 are the 12 floats at bytes 4-51 divided by 25.4
				// before storing. Negative values are kept as they are, so 50.8 becomes 2.0 but -1
				// stays -1.
				if ((dbq) == (1)) {
					var values = (float*)(((byte*)(record)) + 4);
					for (var index = 0; index < 12; index++) {
						if (values[index] < 0) {
							continue;
						}
						values[index] = (float)(values[index] / 25.4);
					}
				}
				// After eed succeeds, the yearly total is recomputed only for the last index (fip
				// - 1). Here fhu runs before fhx, the reverse of the order in fig.
				if (-1 == eed((Pointers*)(database), (void*)(record))) {
					result =  -1;
				} else {
					UpdateYearRain(database, fip(database) - 1);
					fhu((RainRecordPtrs*)(database));
					fhx(database);
					result = 0;
				}
			}
			return result;
		}
		static unsafe internal int fii(RainDatabase* database, int recNo)
		{
			int result;
			// Accepts recNo only from 0 to fip - 1. Anything else returns -1 and leaves the
			// database unchanged.
			if (((recNo < 0) || (((uint)recNo) >= ((uint)fip(database))))) {
				result =  -1;
			} else {
				eee((Pointers*)(database), recNo);
				fhx(database);
				result = 0;
			}
			return result;
		}
		static unsafe internal int fij(RainDatabase* database, int recNo)
		{
			int result;
			if (((recNo < 0) || (((uint)recNo) >= ((uint)fip(database))))) {
				result =  -1;
			} else {
				// Returns the int in bytes 0-3 of the record, or -1 for an index outside 0 to fip
				// - 1.
				var record = (RainRecord*)(eef((Pointers*)(database), recNo));
				result = *(int*)(record);
			}
			return result;
		}
		static unsafe internal float fil(RainDatabase* database, int fieldNo)
		{
			float result;
			// Reads float fieldNo from the array at database byte 176, without a bounds check.
			// With dbq 0 the stored value is returned; any other dbq multiplies by 25.4, so 2.0
			// reads as 50.8.
			var values = (float*)(((byte*)(database)) + 176);
			if ((dbq) == (0)) {
				result = values[fieldNo];
			} else {
				result = ((float)(values[fieldNo] * 25.4));
			}
			return result;
		}
		static unsafe internal float fim(RainDatabase* database, int fieldNo)
		{
			float result;
			// Same as fil, but for the float array at byte 228.
			var values = (float*)(((byte*)(database)) + 228);
			if ((dbq) == (0)) {
				result = values[fieldNo];
			} else {
				result = ((float)(values[fieldNo] * 25.4));
			}
			return result;
		}
		static unsafe internal float fin(RainDatabase* database, int fieldNo)
		{
			float result;
			// Same as fil, but for the float array at byte 280.
			var values = (float*)(((byte*)(database)) + 280);
			if ((dbq) == (0)) {
				result = values[fieldNo];
			} else {
				result = ((float)(values[fieldNo] * 25.4));
			}
			return result;
		}
		static unsafe internal int fip(RainDatabase* database)
		{
			// The record count is the int at byte 16 of the database. fig, fii and fij use it as
			// the exclusive upper bound for indexes.
			var count = *(int*)(((byte*)(database)) + 16);
			return count;
		}
		static internal void fis()
		{}
		static unsafe internal bool fiw(InternetProtocol* protocol, sbyte* remoteFileName, sbyte* localFileName)
		{
			var result = true;
			return result;
		}
		static unsafe internal bool fix(InternetProtocol* protocol, sbyte* remoteFileName, sbyte* localFileName)
		{
			var result = true;
			return result;
		}
		static unsafe internal bool fja(FTPProtocol* ftp, sbyte* remoteFileName, sbyte* localFileName)
		{
			bool result;
			// The int at byte 8 is used as the connection handle and the int at byte 4 is also
			// required to be nonzero. With either at 0 the download is not tried and false is
			// returned.
			var connection = *(int*)(((byte*)(ftp)) + 8);
			var internet = *(int*)(((byte*)(ftp)) + 4);
			// failIfExists 0 lets an existing local file be overwritten. 2 asks WinINet for a
			// binary transfer.
			if ((((0 == connection) || (0 == internet))) || (0 == FtpGetFileA((void*)(connection), remoteFileName, localFileName, 0, 128u, 2u, 0u))) {
				result = false;
			} else {
				result = true;
			}
			return result;
		}
		/// <summary>
		/// Changes the remote directory on the connection at offset 8. An empty dir leaves it as it
		/// is and succeeds.
		/// </summary>
		static unsafe internal bool fjb(FTPProtocol* ftp, sbyte* dir)
		{
			var length = strlen(dir);
			if (length == 0) {
				return true;
			}
			// ConvertPathToForwardSlashes changes the string in place, so it gets a copy.
			var path = stackalloc sbyte[(int)(length) + 1];
			memcpy((void*)(path), (void*)(dir), length + 1);
			// Unlike fja and fjc, this does not check the handle. fjc checks it before calling.
			var connection = *(int*)(((byte*)(ftp)) + 8);
			return 0 != FtpSetCurrentDirectoryA((void*)(connection), ConvertPathToForwardSlashes(path));
		}
		/// <summary>
		/// Works in place on the caller's buffer. Every backslash (92) becomes a slash (47), then
		/// one trailing slash is cut: "data\logs\" becomes "data/logs", "a//" becomes "a/", and "\"
		/// becomes empty.
		/// </summary>
		static unsafe internal sbyte* ConvertPathToForwardSlashes(sbyte* pathStr)
		{
			var length = (int)(strlen(pathStr));
			for (var index = 0; index < length; index++) {
				if ((pathStr[index]) == (92)) {
					pathStr[index] = 47;
				}
			}
			if (length > 0 && (*(sbyte*)(pathStr + (length - 1))) == (47)) {
				*(sbyte*)(pathStr + (length - 1)) = 0;
			}
			return pathStr;
		}
		static unsafe internal bool fjc(FTPProtocol* ftp, sbyte* remoteFileName, sbyte* remoteDir, sbyte* localFileName)
		{
			bool result;
			var connection = *(int*)(((byte*)(ftp)) + 8);
			var internet = *(int*)(((byte*)(ftp)) + 4);
			// The remote directory is changed before the upload, so remoteFileName is taken
			// relative to it. An empty remoteDir uploads into the current directory.
			if (((0 == connection) || (0 == internet)) || (!fjb(ftp, remoteDir))) {
				result = false;
			} else if (0 == FtpPutFileA((void*)(connection), localFileName, remoteFileName, 2u, 0u)) {
				result = false;
			} else {
				result = true;
			}
			return result;
		}
		static unsafe internal void fje(DialInternet* dialer)
		{}
		static unsafe internal void fjk(DialSetupDialog* dialog)
		{
			ehd((MyDialogBox*)(dialog));
		}
		static internal void fjo()
		{}
		static internal string GetLocalIP()
		{
			// Resolves the machine's own host name through DNS. Exceptions from the lookup reach
			// the caller.
			var index = 0; System.Net.IPAddress ipa; System.Net.IPAddress[] ipaa; string sLocalIP = null; System.Net.IPHostEntry iphe = null;
			ipaa = null;
			ipa = null;
			sLocalIP = null;
			iphe = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
			ipaa = iphe.AddressList;
			for (index = 0; (index) < (ipaa.Length); index++)
			{
				ipa = ipaa[index];
				// Each IPv4 address overwrites the previous one, so the last IPv4 entry in
				// AddressList wins. With none, the result is null.
				if ((((System.Net.Sockets.AddressFamily)(ipa.AddressFamily)).ToString()) == ("InterNetwork"))
				{
					sLocalIP = ipa.ToString();
				}
			}
			return sLocalIP;
		}
		static internal string GetServerURL()
		{
			if (stagingServer)
			{
				return ("http://staging.station-service.example/bin.php");
			}
			else
			{
				return ("http://live.station-service.example/bin.php");
			}
		}
		static unsafe internal int fjq(float ftemp)
		{
			int a, b;
			// Only the exact value -32768.0 maps to 255. Other values round half away from zero:
			// 2.5 gives 3, -2.5 gives -3, 2.4 gives 2.
			if (ftemp == -32768.0f)
			{
				b = 255;
			}
			else
			{
				if ((ftemp) < (0.0f))
				{
					a = (int)((ftemp - (0.5)));
				}
				else
				{
					a = (int)((ftemp + (0.5)));
				}
				b = a;
			}
			return b;
		}
		/// <summary>
		/// Builds a 147-byte packet from bulletin and station memory and sends it with one PUT.
		/// Returns 0 on the expected reply, -1 on an inactive account or any other reply, and -2 on
		/// an exception.
		/// </summary>
		static unsafe internal int SendIPMonitorHiLowPacket(BulletinData* bD, Station* pStation)
		{
			var index = 0;
			var curIndex = 0;
			var startIndex = 0;
			byte[] bArray = null;
			var data = (byte*)(bD);
			var station = (byte*)(pStation);
			System.Net.HttpWebRequest httpWReq = null;
			string sResponse;
			System.Exception underError;
			System.IO.StreamReader sReader;
			System.IO.Stream httpRespStream;
			System.Net.HttpWebResponse httpWResp;
			System.IO.Stream reqStream = null;
			httpWResp = null;
			httpRespStream = null;
			sReader = null;
			sResponse = null;
			underError = null;
			// Every byte starts at 255. Positions the code skips keep that value, for example
			// bytes 30-31, 54-57 and 143-146.
			bArray = new byte[147];
			for (index = 0; index < 147; index++)
			{
				bArray[index] = (byte)(255);
			}
			// Header in bytes 0-10: function code 4, unit 0 and cmd 0, then three station bytes
			// starting at 1915, then the int at station byte 1920 as a big-endian count.
			bArray[0] = (byte)(0);
			bArray[1] = (byte)(4);// function code
			bArray[2] = (byte)(0);// unit
			bArray[3] = (byte)(0);// cmd
			bArray[4] = station[1912 + 3];// mac
			bArray[5] = station[1912 + 4];// mac
			bArray[6] = station[1912 + 5];// mac
			bArray[7] = (byte)((*(int*)(station + 1920)) >> 24 & 0XFF);// packetCount
			bArray[8] = (byte)((*(int*)(station + 1920)) >> 16 & 0XFF);// packetCount
			bArray[9] = (byte)((*(int*)(station + 1920)) >> 8 & 0XFF);// packetCount
			bArray[10] = (byte)((*(int*)(station + 1920)) & 0XFF);// packetCount
			startIndex = 11;
			curIndex = startIndex;
			// Fields from here on are 16-bit little-endian, low byte first. A float times 1000
			// keeps only its low 16 bits after the short cast, so 29.92 gives 29920 (0x74E0),
			// written as E0, 74.
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 184)) * (1000.0)) & 0XFF);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 184)) * (1000.0)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 180)) * (1000.0)) & 0XFF);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 180)) * (1000.0)) >> 8);
			curIndex = curIndex + 1;
			// Constant fillers: 255,127 is 0x7FFF and 0,128 is 0x8000 in little-endian order.
			bArray[curIndex] = (byte)(255);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(127);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(255);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(127);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			// Two shorts are combined as first * 100 + second, so 13 and 45 give 1345 (0x0541),
			// written as 41, 05.
			bArray[curIndex] = (byte)((*(short*)(data + 1984)) * 100 + (*(short*)(data + 1986)) & 0XFF);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 1984)) * 100 + (*(short*)(data + 1986)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 1960)) * 100 + (*(short*)(data + 1962)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 1960)) * 100 + (*(short*)(data + 1962)) >> 8);
			curIndex = curIndex + 1;
			// A one-byte field: the float is truncated to an integer and only its low 8 bits are
			// kept.
			bArray[curIndex] = (byte)((uint)(*(float*)(data + 2388)) & 0xFFu);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 688)) * 100 + (*(short*)(data + 690)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 688)) * 100 + (*(short*)(data + 690)) >> 8);
			curIndex = curIndex + 1;
			// The writes above end at byte 30. Jumping to 32 leaves bytes 30-31 at 255.
			curIndex = startIndex + 21;
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 172)) * (10.0)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 172)) * (10.0)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 176)) * (10.0)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 176)) * (10.0)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 592)) * 100 + (*(short*)(data + 594)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 592)) * 100 + (*(short*)(data + 594)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 616)) * 100 + (*(short*)(data + 618)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 616)) * 100 + (*(short*)(data + 618)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(255);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(127);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(128);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(255);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(127);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(128);
			curIndex = curIndex + 1;
			curIndex = startIndex + 37;
			bArray[curIndex] = (byte)((uint)(*(float*)(data + 2092)) & 0xFFu);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((uint)(*(float*)(data + 2088)) & 0xFFu);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 1864)) * 100 + (*(short*)(data + 1866)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 1864)) * 100 + (*(short*)(data + 1866)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 736)) * 100 + (*(short*)(data + 738)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 736)) * 100 + (*(short*)(data + 738)) >> 8);
			curIndex = curIndex + 1;
			// The writes above end at byte 54, so bytes 54-57 keep their 255 fill.
			curIndex = startIndex + 47;
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 168)) * (10.0)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 168)) * (10.0)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 164)) * (10.0)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)((*(float*)(data + 164)) * (10.0)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 232)) * 100 + (*(short*)(data + 234)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 232)) * 100 + (*(short*)(data + 234)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 208)) * 100 + (*(short*)(data + 210)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 208)) * 100 + (*(short*)(data + 210)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(128);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(255);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(127);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(128);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(255);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(127);
			curIndex = curIndex + 1;
			curIndex = startIndex + 63;
			// These floats are sent as whole numbers, truncated toward zero, with no scaling.
			bArray[curIndex] = (byte)((short)(int)(*(float*)(data + 108)) & 0XFF);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)(*(float*)(data + 108)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)(*(float*)(data + 112)) & 0XFF);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)(*(float*)(data + 112)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 1936)) * 100 + (*(short*)(data + 1938)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 1936)) * 100 + (*(short*)(data + 1938)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 1912)) * 100 + (*(short*)(data + 1914)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 1912)) * 100 + (*(short*)(data + 1914)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(128);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(255);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(127);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(128);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(255);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(127);
			curIndex = curIndex + 1;
			curIndex = startIndex + 79;
			bArray[curIndex] = (byte)((short)(int)(*(float*)(data + 120)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)(*(float*)(data + 120)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 640)) * 100 + (*(short*)(data + 642)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 640)) * 100 + (*(short*)(data + 642)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(255);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(127);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(255);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(127);
			curIndex = curIndex + 1;
			curIndex = startIndex + 87;
			bArray[curIndex] = (byte)((short)(int)(*(float*)(data + 132)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((short)(int)(*(float*)(data + 132)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 664)) * 100 + (*(short*)(data + 666)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 664)) * 100 + (*(short*)(data + 666)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(128);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(0);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)(128);
			curIndex = curIndex + 1;
			// Bytes 137-142 are set before bytes 106-136 are filled. The fill blocks below stop at
			// 136, so they do not overwrite these values.
			curIndex = 137;
			bArray[curIndex] = (byte)((uint)(*(float*)(data + 2076)) & 0xFFu);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((uint)(*(float*)(data + 2080)) & 0xFFu);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 1888)) * 100 + (*(short*)(data + 1890)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 1888)) * 100 + (*(short*)(data + 1890)) >> 8);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 712)) * 100 + (*(short*)(data + 714)) & 0xff);
			curIndex = curIndex + 1;
			bArray[curIndex] = (byte)((*(short*)(data + 712)) * 100 + (*(short*)(data + 714)) >> 8);
			curIndex = curIndex + 1;
			// Bytes 106-136 are fixed blocks. Each zeroed run has two bytes then set to 255. Byte
			// 127 is zeroed by both the 122 and 127 runs and ends as 0.
			curIndex = startIndex + 95;
			bArray[curIndex] = (byte)(0);
			bArray[curIndex + 1] = (byte)(128);
			bArray[curIndex + 2] = (byte)(255);
			bArray[curIndex + 3] = (byte)(255);
			bArray[curIndex + 4] = (byte)(0);
			bArray[curIndex + 5] = (byte)(128);
			bArray[curIndex + 6] = (byte)(0);
			bArray[curIndex + 7] = (byte)(128);
			curIndex = startIndex + 103;
			for (index = 0; index < 8; index++) {
				bArray[curIndex] = (byte)(0);
				curIndex = curIndex + 1;
			}
			curIndex = startIndex + 103;
			bArray[curIndex + 2] = (byte)(255);
			bArray[curIndex + 3] = (byte)(255);
			curIndex = startIndex + 111;
			for (index = 0; index < 6; index++) {
				bArray[curIndex] = (byte)(0);
				curIndex = curIndex + 1;
			}
			curIndex = startIndex + 111;
			bArray[curIndex + 1] = (byte)(255);
			bArray[curIndex + 2] = (byte)(255);
			curIndex = startIndex + 116;
			for (index = 0; index < 10; index++) {
				bArray[curIndex] = (byte)(0);
				curIndex = curIndex + 1;
			}
			curIndex = startIndex + 116;
			bArray[curIndex + 2] = (byte)(255);
			bArray[curIndex + 3] = (byte)(255);
			try
			{
				// A 10-second timeout and KeepAlive off, so each packet uses a new connection. The
				// same request settings repeat in each sender in this class.
				httpWReq = System.Net.WebRequest.Create(GetServerURL()) as System.Net.HttpWebRequest;
				httpWReq.Timeout = 10000;
				httpWReq.UserAgent = "WLSW/600";
				httpWReq.KeepAlive = false;
				httpWReq.Credentials = System.Net.CredentialCache.DefaultCredentials;
				httpWReq.Method = "PUT";
				httpWReq.ContentType = "application/octet-stream";
				httpWReq.ContentLength = bArray.Length;
				reqStream = httpWReq.GetRequestStream();
				reqStream.Write(bArray, 0, bArray.Length);
				reqStream.Close();
				httpWResp = httpWReq.GetResponse() as System.Net.HttpWebResponse;
				httpRespStream = httpWResp.GetResponseStream();
				sReader = new System.IO.StreamReader(httpRespStream);
				sResponse = sReader.ReadToEnd();
				sReader.Close();
				httpRespStream.Close();
				httpWResp.Close();
				// Clears station bytes 1924 and 1925 (the second is what fny reads). The renew
				// window opens only while byte 1932 is 0, and setting it to 1 keeps later
				// rejections from opening it again.
				if (sResponse.IndexOf("Account Inactive") >= 0)
				{
					station[1924] = 0;
					station[1925] = 0;
					if (station[1932] == 0)
					{
						station[1932] = 1;
						OpenRenewWindow(false, pStation);
					}
					return -1;
				}
				// Only this exact reply counts as success. Any other text is logged against the
				// station name at byte 179.
				if (!sResponse.Equals("0\n#WL*\n"))
				{
					var responseText = (sbyte*)(Marshal.StringToHGlobalAnsi(sResponse).ToPointer());
					LogMessage(responseText, (sbyte*)(station + 179));
					Marshal.FreeHGlobal(new IntPtr(responseText));
					return -1;
				}
			}
			catch (System.Exception ex)
			{
				if (httpWResp != null)
				{
					httpWResp.Close();
				}
				underError = ex;
				// Time-out messages are skipped in the log unless gLogMore is nonzero. The result
				// is -2 either way.
				if (underError.Message.IndexOf("timed out") > 0 && gLogMore == 0)
				{
					return -2;
				}
				var errorText = (sbyte*)(Marshal.StringToHGlobalAnsi(underError.Message).ToPointer());
				LogMessage(errorText, (sbyte*)(station + 179));
				Marshal.FreeHGlobal(new IntPtr(errorText));
				return -2;
			}
			return 0;
		}
		/// <summary>
		/// Sends a 321-byte packet that is all 255 apart from the header used by the other senders,
		/// here with function code 5. There is no "Account Inactive" check, and every exception is
		/// logged, time-outs included.
		/// </summary>
		static unsafe internal int SendIPClearHiLowPacket2(Station* pStation)
		{
			byte[] bArray = null;
			var station = (byte*)(pStation);
			System.Net.HttpWebRequest httpWReq = null;
			string sResponse;
			System.Exception underError;
			System.IO.StreamReader sReader;
			System.IO.Stream httpRespStream;
			System.Net.HttpWebResponse httpWResp;
			System.IO.Stream reqStream = null;
			httpWResp = null;
			httpRespStream = null;
			sReader = null;
			sResponse = null;
			underError = null;
			bArray = new byte[321];
			for (var index = 0; index < 321; index++)
			{
				bArray[index] = (byte)(255);
			}
			bArray[0] = (byte)(0);
			bArray[1] = (byte)(5);
			bArray[2] = (byte)(0);
			bArray[3] = (byte)(0);
			bArray[4] = station[1912 + 3];
			bArray[5] = station[1912 + 4];
			bArray[6] = station[1912 + 5];
			bArray[7] = (byte)((*(int*)(station + 1920)) >> 24 & 0XFF);
			bArray[8] = (byte)((*(int*)(station + 1920)) >> 16 & 0XFF);
			bArray[9] = (byte)((*(int*)(station + 1920)) >> 8 & 0XFF);
			bArray[10] = (byte)((*(int*)(station + 1920)) & 0XFF);
			try
			{
				httpWReq = System.Net.WebRequest.Create(GetServerURL()) as System.Net.HttpWebRequest;
				httpWReq.Timeout = 10000;
				httpWReq.UserAgent = "WLSW/600";
				httpWReq.KeepAlive = false;
				httpWReq.Credentials = System.Net.CredentialCache.DefaultCredentials;
				httpWReq.Method = "PUT";
				httpWReq.ContentType = "application/octet-stream";
				httpWReq.ContentLength = bArray.Length;
				reqStream = httpWReq.GetRequestStream();
				reqStream.Write(bArray, 0, bArray.Length);
				reqStream.Close();
				httpWResp = httpWReq.GetResponse() as System.Net.HttpWebResponse;
				httpRespStream = httpWResp.GetResponseStream();
				sReader = new System.IO.StreamReader(httpRespStream);
				sResponse = sReader.ReadToEnd();
				sReader.Close();
				httpRespStream.Close();
				httpWResp.Close();
				if (!sResponse.Equals("0\n#WL*\n"))
				{
					var responseText = (sbyte*)(Marshal.StringToHGlobalAnsi(sResponse).ToPointer());
					LogMessage(responseText, (sbyte*)(station + 179));
					Marshal.FreeHGlobal(new IntPtr(responseText));
					return -1;
				}
			}
			catch (System.Exception ex)
			{
				if (httpWResp != null)
				{
					httpWResp.Close();
				}
				underError = ex;
				var errorText = (sbyte*)(Marshal.StringToHGlobalAnsi(underError.Message).ToPointer());
				LogMessage(errorText, (sbyte*)(station + 179));
				Marshal.FreeHGlobal(new IntPtr(errorText));
				return -2;
			}
			return 0;
		}
		static unsafe internal int SendIPHiLowPacket(byte* hiLowBuffer, Station* pStation)
		{
			// Packet 2 is sent only after packet 1 succeeds and only while fny holds. The first
			// negative code is returned without trying the second packet.
			var iRet = SendIPHiLow1Packet(hiLowBuffer, pStation);
			if (iRet < 0)
			{
				return iRet;
			}
			else
			{
				if (fny(pStation))
				{
					iRet = SendIPHiLow2Packet(hiLowBuffer, pStation);
					if (iRet < 0)
					{
						return iRet;
					}
				}
				return 0;
			}
		}
		/// <summary>
		/// The array starts zeroed and is filled completely: header in 0-10, buffer bytes 0-125 in
		/// 11-136, and ten chosen buffer bytes in 137-146. hiLowBuffer must therefore hold at least
		/// 349 bytes.
		/// </summary>
		static unsafe internal int SendIPHiLow1Packet(byte* hiLowBuffer, Station* pStation)
		{
			int index; byte[] bArray = null; System.Net.HttpWebRequest httpWReq = null;
			var station = (byte*)(pStation);
			string sResponse;
			System.Exception underError;
			System.IO.StreamReader sReader;
			System.IO.Stream httpRespStream;
			System.Net.HttpWebResponse httpWResp;
			System.IO.Stream reqStream = null;
			httpWResp = null;
			httpRespStream = null;
			sReader = null;
			sResponse = null;
			underError = null;
			bArray = new byte[147];
			bArray[0] = (byte)(0);
			bArray[1] = (byte)(4);
			bArray[2] = (byte)(0);
			bArray[3] = (byte)(0);
			bArray[4] = station[1912 + 3];
			bArray[5] = station[1912 + 4];
			bArray[6] = station[1912 + 5];
			bArray[7] = (byte)((*(int*)(station + 1920)) >> 24 & 0XFF);
			bArray[8] = (byte)((*(int*)(station + 1920)) >> 16 & 0XFF);
			bArray[9] = (byte)((*(int*)(station + 1920)) >> 8 & 0XFF);
			bArray[10] = (byte)((*(int*)(station + 1920)) & 0XFF);
			for (index = (11); index < (11 + 126); index++) {
				bArray[index] = hiLowBuffer[index - 11];
			}
			// The copy loop leaves index at 137. The ten single bytes then go to 137-146, taken
			// from the listed buffer offsets in this order.
			bArray[index] = hiLowBuffer[276];
			index = index + 1;
			bArray[index] = hiLowBuffer[284];
			index = index + 1;
			bArray[index] = hiLowBuffer[292];
			index = index + 1;
			bArray[index] = hiLowBuffer[293];
			index = index + 1;
			bArray[index] = hiLowBuffer[308];
			index = index + 1;
			bArray[index] = hiLowBuffer[309];
			index = index + 1;
			bArray[index] = hiLowBuffer[324];
			index = index + 1;
			bArray[index] = hiLowBuffer[332];
			index = index + 1;
			bArray[index] = hiLowBuffer[340];
			index = index + 1;
			bArray[index] = hiLowBuffer[348];
			index = index + 1;
			try
			{
				httpWReq = System.Net.WebRequest.Create(GetServerURL()) as System.Net.HttpWebRequest;
				httpWReq.Timeout = 10000;
				httpWReq.UserAgent = "WLSW/600";
				httpWReq.KeepAlive = false;
				httpWReq.Credentials = System.Net.CredentialCache.DefaultCredentials;
				httpWReq.Method = "PUT";
				httpWReq.ContentType = "application/octet-stream";
				httpWReq.ContentLength = bArray.Length;
				reqStream = httpWReq.GetRequestStream();
				reqStream.Write(bArray, 0, bArray.Length);
				reqStream.Close();
				httpWResp = httpWReq.GetResponse() as System.Net.HttpWebResponse;
				httpRespStream = httpWResp.GetResponseStream();
				sReader = new System.IO.StreamReader(httpRespStream);
				sResponse = sReader.ReadToEnd();
				sReader.Close();
				httpRespStream.Close();
				httpWResp.Close();
				// Same inactive-account handling as in SendIPMonitorHiLowPacket: both flags
				// cleared, the renew window opened at most once, and -1 returned.
				if (sResponse.IndexOf("Account Inactive") >= 0)
				{
					station[1924] = 0;
					station[1925] = 0;
					if (station[1932] == 0)
					{
						station[1932] = 1;
						OpenRenewWindow(false, pStation);
					}
					return -1;
				}
				if (!sResponse.Equals("0\n#WL*\n"))
				{
					var responseText = (sbyte*)(Marshal.StringToHGlobalAnsi(sResponse).ToPointer());
					LogMessage(responseText, (sbyte*)(station + 179));
					Marshal.FreeHGlobal(new IntPtr(responseText));
					return -1;
				}
			}
			catch (System.Exception ex)
			{
				if (httpWResp != null)
				{
					httpWResp.Close();
				}
				underError = ex;
				// Logged only when the message is not about a time-out or gLogMore is nonzero.
				// Returns -2 in both cases.
				if (underError.Message.IndexOf("timed out") > 0 && gLogMore == 0)
				{
					return -2;
				}
				var errorText = (sbyte*)(Marshal.StringToHGlobalAnsi(underError.Message).ToPointer());
				LogMessage(errorText, (sbyte*)(station + 179));
				Marshal.FreeHGlobal(new IntPtr(errorText));
				return -2;
			}
			return 0;
		}
		/// <summary>
		/// Sends buffer bytes 126-261 as packet bytes 11-146 under the header of SendIPHiLow1Packet
		/// with cmd 1. The replies and return codes are those of SendIPHiLow1Packet.
		/// </summary>
		static unsafe internal int SendIPHiLow2Packet(byte* hiLowBuffer, Station* pStation)
		{
			var station = (byte*)(pStation);
			var bArray = new byte[147];
			// Bytes 0 and 2 (unit) stay 0.
			bArray[1] = (byte)(4);// function code
			// cmd 1 tells this packet apart from SendIPHiLow1Packet, which sends cmd 0 with the
			// same header otherwise.
			bArray[3] = (byte)(1);// cmd
			bArray[4] = station[1912 + 3];// mac
			bArray[5] = station[1912 + 4];// mac
			bArray[6] = station[1912 + 5];// mac
			for (var index = 0; index < 4; index++) {
				// Writes the count big-endian: 0x01020304 gives bytes 01, 02, 03, 04 at positions
				// 7-10.
				bArray[7 + index] = (byte)((*(int*)(station + 1920)) >> (24 - 8 * index) & 0XFF);// packetCount
			}
			// 136 bytes from offset 126 fill positions 11-146 exactly, so no byte of the packet is
			// left at its initial 0.
			Marshal.Copy(new IntPtr(hiLowBuffer + 126), bArray, 11, 136);
			string sResponse;
			int result;
			try
			{
				var httpWReq = System.Net.WebRequest.Create(GetServerURL()) as System.Net.HttpWebRequest;
				httpWReq.Timeout = 10000;
				httpWReq.UserAgent = "WLSW/600";
				httpWReq.KeepAlive = false;
				httpWReq.Credentials = System.Net.CredentialCache.DefaultCredentials;
				httpWReq.Method = "PUT";
				httpWReq.ContentType = "application/octet-stream";
				httpWReq.ContentLength = bArray.Length;
				using (var reqStream = httpWReq.GetRequestStream())
				{
					reqStream.Write(bArray, 0, bArray.Length);
				}
				// The using blocks close the response and reader even when reading throws, which
				// leaves the catch with nothing to close.
				using (var httpWResp = httpWReq.GetResponse())
				using (var sReader = new System.IO.StreamReader(httpWResp.GetResponseStream()))
				{
					sResponse = sReader.ReadToEnd();
				}
				if (sResponse.IndexOf("Account Inactive") >= 0)
				{
					station[1924] = 0;
					station[1925] = 0;
					if (station[1932] == 0)
					{
						station[1932] = 1;
						OpenRenewWindow(false, pStation);
					}
					return -1;
				}
				if (sResponse.Equals("0\n#WL*\n"))
				{
					return 0;
				}
				// Reaching here means the reply was neither inactive nor the success text.
				// sResponse is then logged after the try, as the exception message is.
				result = -1;
			}
			catch (System.Exception ex)
			{
				if (ex.Message.IndexOf("timed out") > 0 && gLogMore == 0)
				{
					return -2;
				}
				// The message is logged below as a rejected reply is.
				sResponse = ex.Message;
				result = -2;
			}
			var responseText = (sbyte*)(Marshal.StringToHGlobalAnsi(sResponse).ToPointer());
			LogMessage(responseText, (sbyte*)(station + 179));
			Marshal.FreeHGlobal(new IntPtr(responseText));
			return result;
		}
		/// <summary>
		/// Opens a window telling that the station's upload account is inactive and must be
		/// renewed. The window runs its own message loop on a new thread, so the caller goes on at
		/// once unless modal asks it to wait until the window is closed.
		/// </summary>
		static unsafe internal void OpenRenewWindow(bool modal, Station* pStation)
		{
			// The name is copied into a managed string before the thread starts, so the form's
			// thread never reads station memory.
			var name = new string((sbyte*)(pStation) + 179);
			var thread = new System.Threading.Thread(() =>
			{
				var form = new Form { Text = name, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, StartPosition = FormStartPosition.CenterScreen };
				form.Controls.Add(new Label { Text = "The upload account of station " + name + " is inactive and must be renewed.", AutoSize = true, Padding = new Padding(16) });
				Application.Run(form);
			});
			// A background thread does not keep the process alive, so an open renew window closes
			// when the program exits.
			thread.IsBackground = true;
			// Windows Forms needs a single-threaded apartment for the form's message loop.
			thread.SetApartmentState(System.Threading.ApartmentState.STA);
			thread.Start();
			if (modal)
			{
				// Application.Run returns once the form is closed, so Join blocks the caller until
				// then.
				thread.Join();
			}
		}
	}
}
