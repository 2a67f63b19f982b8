/*
 * Checks the station upload, clear, archive download, FTP and local-address routines from Module1
 * against a local HTTP service that each test starts on the port named by http_proxy, or 18080
 * when that variable is unset. Every test instance gets a new temporary folder, made the current
 * directory so messages.log and the served archive files land there, and an unmanaged 1936-byte
 * station block. That block is zeroed, then given the name WX1 at 179, three address bytes at 1915
 * and a packet count at 1920. Last and Header read back what the service stored in its Received
 * list. Dispose stops the service, restores the directory and frees the block before deleting the
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using static Module1;
using static WeatherLink.Module1;

// Jobs 14-17: the station web service (the stand-in, reached through http_proxy), FTP into a local folder, the local address.
public unsafe class NetworkTests : IDisposable
{
	static readonly int Port = new Uri(Environment.GetEnvironmentVariable("http_proxy") ?? "http://127.0.0.1:18080").Port;
	/// <summary>
	/// The Guid in "N" form gives 32 hex digits with no hyphens, so each instance gets a folder of
	/// its own.
	/// </summary>
	readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "net" + Guid.NewGuid().ToString("N"))).FullName;
	readonly string cwd = Directory.GetCurrentDirectory();
	readonly StationService service;
	/// <summary>
	/// AllocHGlobal does not clear memory, so the constructor zeroes all 1936 bytes itself.
	/// </summary>
	readonly byte* station = (byte*)Marshal.AllocHGlobal(1936);

	public NetworkTests()
	{
		// The service is built on the same folder: ArchiveDownload writes the file it serves into
		// dir.
		service = new StationService(Port, dir);
		service.Start();
		Directory.SetCurrentDirectory(dir);
		for (var i = 0; i < 1936; i++) station[i] = 0;
		var name = new byte[] { (byte)'W', (byte)'X', (byte)'1' };
		// Only the three letters are copied; the terminating zero at 182 comes from the fill
		// above, so the fill must come first.
		Marshal.Copy(name, 0, (IntPtr)(station + 179), 3);
		station[1915] = 0x0A; station[1916] = 0x1B; station[1917] = 0x2C; // MAC "0A1B2C"
		*(int*)(station + 1920) = 0x01020304; // packet count
	}

	/// <summary>
	/// The service stops and the working directory moves back before the folder is deleted, so
	/// nothing still uses the folder when it goes.
	/// </summary>
	public void Dispose()
	{
		service.Stop();
		Directory.SetCurrentDirectory(cwd);
		Marshal.FreeHGlobal((IntPtr)station);
		Directory.Delete(dir, true);
	}

	/// <summary>
	/// back 1 is the newest packet and 2 the one before it; indexing takes the lock on Received,
	/// and an empty list throws.
	/// </summary>
	byte[] Last(int back = 1) { lock (service.Received) return service.Received[service.Received.Count - back]; }

	static void Header(byte[] p, int length, int code, int cmd)
	{
		Assert.Equal(length, p.Length);
		// Bytes 7..10 must be 1, 2, 3, 4, although the int 0x01020304 lies in memory as 04 03 02
		// 01, so the packet carries the count high byte first.
		Assert.Equal(new byte[] { 0, (byte)code, 0, (byte)cmd, 0x0A, 0x1B, 0x2C, 1, 2, 3, 4 }, p.Take(11).ToArray());
	}

	string[] Log() => File.ReadAllLines(Path.Combine(dir, "messages.log"));

	[Fact]
	public void HiLowUploadToAnActiveStation()
	{
		service.Activate("0a1b2c");
		var bd = (byte*)Marshal.AllocHGlobal(2392);
		var buffer = (byte*)Marshal.AllocHGlobal(349);
		try
		{
			for (var i = 0; i < 2392; i++) bd[i] = 0;
			*(float*)(bd + 184) = 1.25f; // scaled by 1000: 1250 = 0x04E2, little-endian at 11
			Assert.Equal(0, SendIPMonitorHiLowPacket((BulletinData*)bd, (Station*)station));
			Header(Last(), 147, 4, 0);
			Assert.Equal(0xE2, Last()[11]);
			Assert.Equal(0x04, Last()[12]);

			// Each buffer byte holds its own index & 0xFF, so a packet byte shows which buffer
			// index it was copied from.
			for (var i = 0; i < 349; i++) buffer[i] = (byte)i;
			station[1925] = 1; // fny approves: both packets
			Assert.Equal(0, SendIPHiLowPacket(buffer, (Station*)station));
			var first = Last(2);
			var second = Last();
			Header(first, 147, 4, 0);
			Assert.Equal(125, first[136]); // buffer 0..125 at 11..136
			// Bytes 137 and 146 hold 276 & 0xFF and 348 & 0xFF, so the tail of the first packet
			// comes from further into the buffer than its first 126 bytes.
			Assert.Equal(276 & 0xFF, first[137]);
			Assert.Equal(348 & 0xFF, first[146]);
			Header(second, 147, 4, 1);
			Assert.Equal(126, second[11]); // buffer 126..261 at 11..146
			Assert.Equal(261 & 0xFF, second[146]);

			station[1925] = 0; // fny refuses: the first packet only
			// With the flag off, exactly one more packet may arrive, and its command byte at index
			// 3 must be 0.
			var count = service.Received.Count;
			Assert.Equal(0, SendIPHiLowPacket(buffer, (Station*)station));
			Assert.Equal(count + 1, service.Received.Count);
			Assert.Equal(0, Last()[3]);

			Assert.Equal(0, SendIPClearHiLowPacket2((Station*)station));
			Header(Last(), 321, 5, 0);
			// The clear packet is 321 bytes with code 5, and all 310 payload bytes after the
			// header are 0xFF.
			Assert.All(Last().Skip(11), b => Assert.Equal(255, b));
		}
		finally
		{
			Marshal.FreeHGlobal((IntPtr)bd);
			Marshal.FreeHGlobal((IntPtr)buffer);
		}
	}

	static Form[] RenewWindows() => Application.OpenForms.Cast<Form>().Where(f => f.Text == "WX1").ToArray();

	[Fact]
	public void InactiveAccountClearsFlagsAndOpensTheRenewWindowOnce()
	{
		var buffer = stackalloc byte[349];
		station[1924] = 1;
		station[1925] = 1;
		// The service never activated this address, so the upload fails with -1 after the first
		// packet.
		Assert.Equal(-1, SendIPHiLowPacket(buffer, (Station*)station));
		Assert.Single(service.Received); // the second packet is not tried
		// The inactive reply clears the bytes at 1924 and 1925 and sets the one at 1932.
		Assert.Equal(new byte[] { 0, 0, 1 }, new[] { station[1924], station[1925], station[1932] });
		station[1925] = 1;
		Assert.Equal(-1, SendIPHiLow2Packet(buffer, (Station*)station));
		Assert.Equal(0, station[1925]);
		// The test polls for up to 100 × 50 ms = 5 s for the window, then waits another 500 ms so
		// that a second window, if one opened, is also counted.
		for (var i = 0; i < 100 && RenewWindows().Length == 0; i++) Thread.Sleep(50);
		Thread.Sleep(500);
		var windows = RenewWindows();
		// The caption is read through Invoke on the form's own thread, and every window is closed
		// before the assertion so that a failure leaves none open.
		var text = windows.Select(w => (string)w.Invoke((Func<string>)(() => w.Controls[0].Text))).ToArray();
		foreach (var w in windows) w.Invoke((Action)w.Close);
		Assert.Equal("The upload account of station WX1 is inactive and must be renewed.", Assert.Single(text));
	}

	[Fact]
	public void StoppedServiceReturnsMinus2AndLogs()
	{
		service.Stop();
		var buffer = stackalloc byte[349];
		// With the service stopped, both calls return -2 and each writes one " WX1: " line to
		// messages.log.
		Assert.Equal(-2, SendIPHiLowPacket(buffer, (Station*)station));
		Assert.Equal(-2, SendIPClearHiLowPacket2((Station*)station));
		Assert.Equal(2, Log().Count(l => l.Contains(" WX1: ")));
		LogMessage(2u, (sbyte*)(station + 179));
		Assert.Equal(3, Log().Length);
		Assert.Matches(" WX1: .*find.*file", Log()[2]); // 2: ERROR_FILE_NOT_FOUND
	}

	[Fact]
	public void ArchiveDownload()
	{
		// awq and awm are shared globals, so the test saves them and restores them in finally.
		var (date, time) = (awq, awm);
		try
		{
			awq = 0x2C41;
			awm = 1230;
			var stored = new byte[] { 1, 2, 3, 250 };
			File.WriteAllBytes(Path.Combine(dir, "0A1B2C"), stored);
			service.Activate("0A1B2C");
			// The byte* overload drops the stream: each download must still free its connection.
			for (int i = 0; i < 3; i++)
				Assert.Equal(1, GetArchiveDataFromServer((Station*)station, (byte*)null));
			Stream data = null;
			// The ref overload hands the open stream to the caller, who must dispose it.
			Assert.Equal(1, GetArchiveDataFromServer((Station*)station, ref data));
			var read = new MemoryStream();
			using (data) data.CopyTo(read);
			Assert.Equal(stored, read.ToArray());

			// The address becomes 0A1B2D, which was never activated, so the download returns 0 and
			// logs a single line carrying 403.
			station[1917] = 0x2D; // another, inactive station
			Assert.Equal(0, GetArchiveDataFromServer((Station*)station, (byte*)null));
			Assert.Matches(" WX1: .*403", Assert.Single(Log()));
		}
		finally
		{
			(awq, awm) = (date, time);
		}
	}

	[DllImport("libhoststub.so")]
	static extern IntPtr InternetOpenA(string agent, uint access, string proxy, string bypass, uint flags);
	[DllImport("libhoststub.so")]
	static extern IntPtr InternetConnectA(IntPtr internet, string server, ushort port, string user, string pass, uint service, uint flags, uint context);

	static sbyte* Ansi(string s) => (sbyte*)Marshal.StringToHGlobalAnsi(s);

	[Fact]
	public void FtpTransfer()
	{
		var server = Directory.CreateDirectory(Path.Combine(dir, "srv")).FullName;
		Directory.CreateDirectory(Path.Combine(server, "up", "day"));
		var local = Path.Combine(dir, "local.txt");
		File.WriteAllText(local, "rain 12");
		// The three ints are laid out as FTPProtocol; while both handles stay zero, fjc and fja
		// must return false.
		var ftp = stackalloc int[3]; // +4 the internet handle, +8 the connection
		ftp[1] = ftp[2] = 0;
		sbyte* remoteDir = Ansi("up\\day\\"), name = Ansi("data.txt"), none = Ansi("none.txt"), src = Ansi(local), back = Ansi(Path.Combine(dir, "back.txt"));
		Assert.False(fjc((FTPProtocol*)ftp, name, remoteDir, src));
		Assert.False(fja((FTPProtocol*)ftp, name, back));
		ftp[1] = (int)InternetOpenA("test", 0, null, null, 0);
		ftp[2] = (int)InternetConnectA((IntPtr)ftp[1], server, 21, null, null, 1, 0, 0);
		Assert.True(fjc((FTPProtocol*)ftp, name, remoteDir, src));
		Assert.Equal("up\\day\\", new string(remoteDir)); // fjb converts a copy
		Assert.Equal("rain 12", File.ReadAllText(Path.Combine(server, "up", "day", "data.txt")));
		Assert.True(fjc((FTPProtocol*)ftp, Ansi("two.txt"), Ansi(""), src)); // empty dir: stays in up/day
		Assert.True(File.Exists(Path.Combine(server, "up", "day", "two.txt")));
		// A remote folder that does not exist makes fjc return false.
		Assert.False(fjc((FTPProtocol*)ftp, name, Ansi("missing"), src));
		Assert.True(fja((FTPProtocol*)ftp, name, back));
		Assert.Equal("rain 12", File.ReadAllText(Path.Combine(dir, "back.txt")));
		Assert.False(fja((FTPProtocol*)ftp, none, back));
		// The trailing backslash is dropped and the others become slashes: "a\b\c\" gives "a/b/c".
		Assert.Equal("a/b/c", new string(ConvertPathToForwardSlashes(Ansi("a\\b\\c\\"))));
	}

	[Fact]
	public void LocalAddress()
	{
		var ip = GetLocalIP();
		// IPAddress.TryParse also accepts short forms such as "10.1", so the count of exactly
		// three dots is what demands a full dotted quad.
		Assert.True(ip == null || System.Net.IPAddress.TryParse(ip, out var a) && a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork && ip.Count(c => c == '.') == 3, ip);
	}
}
