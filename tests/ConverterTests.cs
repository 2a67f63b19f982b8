/*
 * This test exercises the old-format path. It makes a temporary file of a 208-byte header area
 * followed by three 52-byte records, whose bytes count up from 0. It opens the file through the
 * importer, writes and reads the header, then seeks and reads records. The DatabaseConverter is a
 * zeroed unmanaged block whose fields the test sets by byte offset. After the close, every call on
 * the closed handle is checked for failure.
 */
using System.IO;
using System.Runtime.InteropServices;
using Xunit;
using static Module1;

public unsafe class ConverterTests
{
	/// <summary>
	/// This returns an unmanaged ANSI copy of s.
	/// </summary>
	static sbyte* A(string s) => (sbyte*)Marshal.StringToHGlobalAnsi(s);

	// Job 12: an old-format file is opened, its header written and read back, its records sought and read.
	[Fact]
	public void OldFormatFileIsOpenedHeaderParsedAndRecordsRead()
	{
		string path = Path.Combine(Path.GetTempPath(), "old" + System.Guid.NewGuid().ToString("N") + ".wlk");
		var bytes = new byte[208 + 3 * 52];
		// Byte k of record n holds 52 n + k.
		for (int i = 208; i < bytes.Length; i++) bytes[i] = (byte)(i - 208);
		File.WriteAllBytes(path, bytes);
		var conv = (DatabaseConverter*)Marshal.AllocHGlobal(1264);
		try
		{
			byte* c = (byte*)conv;
			for (int i = 0; i < 1264; i++) c[i] = 0;
			// Open stores the descriptor in this int, which the test then uses as the file handle.
			int importer = 0;
			Assert.Equal(1, PalmDatabaseImporter_Open((PalmDatabaseImporter*)&importer, A(path)));
			HeaderBlock5_1 h;
			byte* hb = (byte*)&h;
			// Filling with 0xFF first shows that Construct writes every one of the 208 bytes. They
			// become the seven-character text, zeros, and a 1 at byte 14.
			for (int i = 0; i < 208; i++) hb[i] = 0xFF;
			HeaderBlock5_1_Construct(&h);
			Assert.Equal("WDAT1.0", new string((sbyte*)hb));
			for (int i = 7; i < 208; i++) Assert.True(hb[i] == (i == 14 ? 1 : 0), $"byte {i}");
			// Both header calls go back to offset 0 first.
			_lseek(importer, 300, 0);
			Assert.Equal(208, HeaderBlock5_1_Write(&h, importer));
			*(int*)(c + 4) = 52;
			*(int*)(c + 1260) = importer;
			Assert.Equal(208, HeaderBlock5_1_Read((HeaderBlock5_1*)(c + 1048), importer));
			int version, revision;
			DatabaseConverter_GetVersion(conv, &version, &revision);
			Assert.Equal("1.0", $"{version}.{revision}");
			// Record n starts at 208 + 52 n and lands 4 bytes into the record buffer.
			byte* rec = stackalloc byte[56];
			// Record 2 starts at 208 + 104 = 312, so bytes 104..155 land at rec[4..55].
			Assert.Equal(0, DatabaseConverter_SeekRecord(conv, 2));
			Assert.Equal(1, DatabaseConverter_ReadRecord((DatabaseConverter*)c, (WeatherRecord5_1*)rec));
			for (int k = 0; k < 52; k++) Assert.True(rec[4 + k] == 104 + k, $"record byte {k}");
			// A read at the end of the file still reports success.
			Assert.Equal(1, DatabaseConverter_ReadRecord(conv, (WeatherRecord5_1*)rec));
			// Close succeeds twice. After the first call the importer descriptor no longer seeks.
			Assert.Equal(1, DatabaseConverter_Close(conv));
			Assert.Equal(-1, *(int*)(c + 1260));
			Assert.Equal(-1, _lseek(importer, 0, 0));
			Assert.Equal(1, DatabaseConverter_Close(conv));
			Assert.Equal(-1, DatabaseConverter_SeekRecord(conv, 0));
			Assert.Equal(0, DatabaseConverter_ReadRecord(conv, (WeatherRecord5_1*)rec));
			// A handle of -1 makes both header calls return -1.
			Assert.Equal(-1, HeaderBlock5_1_Read(&h, -1));
			Assert.Equal(-1, HeaderBlock5_1_Write(&h, -1));
			// The file length is unchanged and the header bytes match the constructed block.
			var written = File.ReadAllBytes(path);
			Assert.Equal(bytes.Length, written.Length);
			for (int i = 0; i < 208; i++) Assert.True(written[i] == hb[i], $"file byte {i}");
			importer = 0;
			// A missing file gives 0 and sets the handle to -1.
			Assert.Equal(0, PalmDatabaseImporter_Open((PalmDatabaseImporter*)&importer, A(path + ".missing")));
			Assert.Equal(-1, importer);
		}
		finally
		{
			Marshal.FreeHGlobal((System.IntPtr)conv);
			File.Delete(path);
		}
	}
}
