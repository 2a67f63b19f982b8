/*
 * These tests cover the file-system helpers. One checks that station folders under a Weatherlink
 * folder at the drive root are counted and copied into the current directory. Others cover a
 * recursive folder copy, taking the directory part of a backslash path, and wrappers that return
 * nonzero on success and 0 on failure. A last test checks DateList release. Tests that change the
 * process current directory restore it in finally.
 */
using System.IO;
using System.Runtime.InteropServices;
using Xunit;
using static Module1;

public unsafe class FolderTests
{
	static sbyte* A(string s) => (sbyte*)Marshal.StringToHGlobalAnsi(s);

	static string NewFolder()
	{
		string path = Path.Combine(Path.GetTempPath(), "fold" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}

	// Job 13: old stations under <drive root>/Weatherlink are counted and copied once into the current folder.
	[Fact]
	public void OldStationsAreCountedAndCopiedOnce()
	{
		// The test refuses to run if this folder already exists, because it creates and deletes
		// it.
		string old = Path.GetPathRoot(Directory.GetCurrentDirectory()) + "Weatherlink";
		Assert.False(Directory.Exists(old), old + " exists already; the test would change it");
		string cwd = Directory.GetCurrentDirectory(), work = NewFolder();
		try
		{
			Directory.SetCurrentDirectory(work);
			Assert.Equal(0, HaveOldStations());
			// Without the old folder, the count is 0 and the copy throws.
			Assert.Throws<DirectoryNotFoundException>(() => CopyOldStations());
			Directory.CreateDirectory(Path.Combine(old, "Home", "data"));
			File.WriteAllText(Path.Combine(old, "Home", "station.cfg"), "home");
			File.WriteAllText(Path.Combine(old, "Home", "data", "2024-03.wlk"), "march");
			Directory.CreateDirectory(Path.Combine(old, "NoConfig"));
			File.WriteAllText(Path.Combine(old, "station.cfg"), "loose file");
			// Only subfolders that contain station.cfg count. NoConfig and the loose file at the
			// root do not.
			Assert.Equal(1, HaveOldStations());
			CopyOldStations();
			Assert.Equal("home", File.ReadAllText(Path.Combine(work, "Home", "station.cfg")));
			Assert.Equal("march", File.ReadAllText(Path.Combine(work, "Home", "data", "2024-03.wlk")));
			Assert.False(Directory.Exists(Path.Combine(work, "NoConfig")));
			// The count now rises to 2, yet the second copy neither overwrites Home nor adds
			// Cabin.
			File.WriteAllText(Path.Combine(old, "Home", "station.cfg"), "changed");
			Directory.CreateDirectory(Path.Combine(old, "Cabin"));
			File.WriteAllText(Path.Combine(old, "Cabin", "station.cfg"), "cabin");
			Assert.Equal(2, HaveOldStations());
			CopyOldStations();
			Assert.Equal("home", File.ReadAllText(Path.Combine(work, "Home", "station.cfg")));
			Assert.False(Directory.Exists(Path.Combine(work, "Cabin")));
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
			if (Directory.Exists(old)) Directory.Delete(old, true);
			Directory.Delete(work, true);
		}
	}

	[Fact]
	public void CopyDirectoryOverwritesAndNeedsATarget()
	{
		string src = NewFolder(), dst = NewFolder();
		try
		{
			File.WriteAllText(Path.Combine(src, "a.txt"), "new");
			File.WriteAllText(Path.Combine(dst, "a.txt"), "stale");
			File.WriteAllText(Path.Combine(dst, "b.txt"), "kept");
			// The target ends in a separator. Matching files are overwritten and other files are
			// kept. An empty target throws.
			copyDirectory(src, dst + Path.DirectorySeparatorChar);
			Assert.Equal("new", File.ReadAllText(Path.Combine(dst, "a.txt")));
			Assert.Equal("kept", File.ReadAllText(Path.Combine(dst, "b.txt")));
			Assert.Throws<System.IndexOutOfRangeException>(() => copyDirectory(src, ""));
		}
		finally
		{
			Directory.Delete(src, true);
			Directory.Delete(dst, true);
		}
	}

	[Fact]
	public void PathDirectoryIsTextBeforeTheLastBackslash()
	{
		sbyte* s = stackalloc sbyte[64];
		// The text before the last backslash is returned. With no backslash, or only a leading
		// one, the result is empty.
		Assert.Equal("C:\\a\\b", new string(GetPathDirectory(A("C:\\a\\b\\file.txt"), s)));
		Assert.Equal("a\\b", new string(GetPathDirectory(A("a\\b\\"), s)));
		Assert.Equal("", new string(GetPathDirectory(A("file.txt"), s)));
		Assert.Equal("", new string(GetPathDirectory(A("\\file.txt"), s)));
	}

	[Fact]
	public void FileWrappersReportSuccessAndFailure()
	{
		string cwd = Directory.GetCurrentDirectory(), work = NewFolder();
		string a = Path.Combine(work, "a"), b = Path.Combine(work, "b"), sub = Path.Combine(work, "sub");
		try
		{
			File.WriteAllText(a, "first");
			File.WriteAllText(b, "second");
			// The third argument set to 1 refuses to replace an existing target, so the call
			// returns 0. With 0 the target is replaced, and a missing source returns 0.
			Assert.Equal(0, CopyFile(A(a), A(b), 1));
			Assert.Equal("second", File.ReadAllText(b));
			Assert.NotEqual(0, CopyFile(A(a), A(b), 0));
			Assert.Equal("first", File.ReadAllText(b));
			Assert.Equal(0, CopyFile(A(a + "x"), A(b), 0));
			// Deleting or creating a second time returns 0. A failed directory change leaves the
			// current directory where it was.
			Assert.NotEqual(0, DeleteFile(A(b)));
			Assert.False(File.Exists(b));
			Assert.Equal(0, DeleteFile(A(b)));
			Assert.NotEqual(0, CreateDirectory(A(sub), null));
			Assert.True(Directory.Exists(sub));
			Assert.Equal(0, CreateDirectory(A(sub), null));
			Assert.NotEqual(0, SetCurrentDirectory(A(sub)));
			Assert.Equal(Path.GetFullPath(sub), Directory.GetCurrentDirectory());
			Assert.Equal(0, SetCurrentDirectory(A(Path.Combine(work, "none"))));
			Assert.Equal(Path.GetFullPath(sub), Directory.GetCurrentDirectory());
		}
		finally
		{
			Directory.SetCurrentDirectory(cwd);
			Directory.Delete(work, true);
		}
	}

	[Fact]
	public void DateListDestructFreesItsStorage()
	{
		var list = stackalloc int[5];
		// The list is laid out as five ints. Destruct zeroes slots 0, 1 and 4, and a second call
		// finds them already zero and leaves them so.
		list[0] = (int)malloc(64);
		list[1] = 16;
		list[4] = 3;
		DateList_Destruct((DateList*)list);
		Assert.Equal("0 0 0", $"{list[0]} {list[1]} {list[4]}");
		DateList_Destruct((DateList*)list);
		Assert.Equal("0 0 0", $"{list[0]} {list[1]} {list[4]}");
	}
}
