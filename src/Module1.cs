/*
 * Reads and writes native structures through fixed byte offsets and pointer slots, and adds a few
 * managed file-system helpers. Vector helpers treat each container as three pointers (begin, end,
 * capacity end) and shrink or free them in place, and list helpers follow a next pointer kept in a
 * fixed slot. DataVariable and DataSet nodes own their heap strings and every node after them, and
 * DataSets owns its first set, so destroying a head frees the whole chain. DatabaseConverter and
 * header helpers keep a CRT file descriptor and path strings spaced 260 bytes apart in the object,
 * and move through a file made of a 208-byte header followed by fixed-size records. The directory
 * helpers find station folders, marked by a station.cfg file, in a Weatherlink folder at the drive
 * root and copy them into the current directory.
 */
using System.IO;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Counts the records after the first record of the last index entry. The index count is at
	/// offset 5128, 16-byte entries start at 212 with a 16-bit first-record number at entry offset
	/// 10, and the total is at 5112. With 3 entries the number is read at 212 + 2*16 + 10 = 254,
	/// and if it holds 240 and the total is 250, the result is 10.
	/// </summary>
	internal static unsafe int WeatherDatabase_RecordsInLastBlock(WeatherDatabase* database)
	{
		byte* fields = (byte*)database;
		int indexCount = *(int*)(fields + 5128);
		// With no entries there is no last block, and this guard also keeps the entry offset from
		// falling below 212.
		if (indexCount <= 0)
		{
			return 0;
		}
		short firstRecord = *(short*)(fields + 212 + (indexCount - 1) * 16 + 10);
		return *(int*)(fields + 5112) - firstRecord;
	}

	internal static unsafe void Browser_Paint(Browser* browser, HDC__* hDC)
	{
	}

	internal static unsafe void Browser_GoToRecord(Browser* browser, int recNum)
	{
	}

	internal static unsafe void Browser_SetTopRecord(Browser* browser, int recNum)
	{
	}

	internal static unsafe int Browser_GetRecordCount(Browser* browser)
	{
		return 0;
	}

	internal static unsafe void Browser_Refresh(Browser* browser)
	{
	}

	internal static unsafe void Browser_Reset(Browser* browser)
	{
	}

	internal static unsafe void FileBrowser_Paint(FileBrowser* browser, HDC__* hDC)
	{
	}

	internal static unsafe sbyte* DataBrowser_FormatRecord(DataBrowser* browser, int recNo, sbyte* s, int* lineLen)
	{
		return s;
	}

	/// <summary>
	/// The (double) cast picks the double overload, so the value is floored in double precision and
	/// narrowed back. Without the cast the call would resolve to this method again.
	/// </summary>
	internal static float floor(float _X)
	{
		return (float)floor((double)_X);
	}

	/// <summary>
	/// Returns _time64's value, and the pointer is passed on as it is.
	/// </summary>
	internal static unsafe long time(long* _Time)
	{
		return _time64(_Time);
	}

	internal static unsafe void MyMDIChildWindow_Refresh(MyMDIChildWindow* window)
	{
	}

	internal static unsafe std._Ignore* Ignore_Construct(std._Ignore* ignore)
	{
		return ignore;
	}

	internal static void EmptyStub1()
	{
	}

	internal static unsafe void BulletinTextPanel_SetHeight(BulletinTextPanel* panel, float height)
	{
		*(float*)((byte*)panel + 668) = height;
	}

	internal static unsafe std.eb* RealTimeWindowList_Construct(std.eb* list)
	{
		// Both slots are zeroed before dlz is called with the list, and dlz's result then replaces
		// slot 0. RealTimeWindowList_End hands out that same pointer, so the end iterator is the
		// node dlz returned.
		void** fields = (void**)list;
		fields[0] = null;
		fields[1] = null;
		*(std.ei**)list = dlz((std.ej*)list, null, null);
		return list;
	}

	internal static unsafe std.ec* RealTimeWindowList_End(std.eb* list, std.ec* result)
	{
		*(std.ei**)result = *(std.ei**)list;
		return result;
	}

	internal static unsafe std.ed* SummaryLabelVector_Construct(std.ed* vector)
	{
		// A vector is three pointer slots: [0] is the buffer start, [1] is one past the last
		// element and [2] is the capacity end. All null means an empty vector with no buffer.
		void** fields = (void**)vector;
		fields[0] = null;
		fields[1] = null;
		fields[2] = null;
		return vector;
	}

	internal static unsafe void SummaryLabelVector_Destruct(std.ed* vector)
	{
		SummaryLabelVector_Tidy(vector);
	}

	internal static unsafe uint SummaryLabelVector_Size(std.ed* vector)
	{
		SummaryLabel*** fields = (SummaryLabel***)vector;
		// Pointer subtraction yields elements, not bytes. Begin 0x1000 and end 0x100C holding
		// 4-byte pointers give 3.
		return (uint)(fields[1] - fields[0]);
	}

	internal static unsafe SummaryLabel** SummaryLabelVector_At(std.ed* vector, uint _Pos)
	{
		SummaryLabel*** fields = (SummaryLabel***)vector;
		// _Pos is not checked against Size, so callers keep it below Size.
		return fields[0] + _Pos;
	}

	internal static unsafe void SummaryLabelVector_PopBack(std.ed* vector)
	{
		SummaryLabel*** fields = (SummaryLabel***)vector;
		// Only the end pointer moves back one element, and the SummaryLabel it pointed to is not
		// deleted. The vector must not be empty.
		fields[1] = fields[1] - 1;
	}

	/// <summary>
	/// Same three-slot layout as SummaryLabelVector, but the elements are ints held directly rather
	/// than pointers.
	/// </summary>
	internal static unsafe std.ee* IntVector_Construct(std.ee* vector)
	{
		void** fields = (void**)vector;
		fields[0] = null;
		fields[1] = null;
		fields[2] = null;
		return vector;
	}

	internal static unsafe void IntVector_Destruct(std.ee* vector)
	{
		IntVector_Tidy(vector);
	}

	internal static unsafe uint IntVector_Size(std.ee* vector)
	{
		int** fields = (int**)vector;
		return (uint)(fields[1] - fields[0]);
	}

	internal static unsafe int* IntVector_At(std.ee* vector, uint _Pos)
	{
		int** fields = (int**)vector;
		return fields[0] + _Pos;
	}

	/// <summary>
	/// Same three-slot layout, for AbstractBulletinPanel pointers. PopBack only moves the end slot.
	/// </summary>
	internal static unsafe std.ef* BulletinPanelVector_Construct(std.ef* vector)
	{
		void** fields = (void**)vector;
		fields[0] = null;
		fields[1] = null;
		fields[2] = null;
		return vector;
	}

	internal static unsafe void BulletinPanelVector_Destruct(std.ef* vector)
	{
		BulletinPanelVector_Tidy(vector);
	}

	internal static unsafe uint BulletinPanelVector_Size(std.ef* vector)
	{
		AbstractBulletinPanel*** fields = (AbstractBulletinPanel***)vector;
		return (uint)(fields[1] - fields[0]);
	}

	internal static unsafe AbstractBulletinPanel** BulletinPanelVector_At(std.ef* vector, uint _Pos)
	{
		AbstractBulletinPanel*** fields = (AbstractBulletinPanel***)vector;
		return fields[0] + _Pos;
	}

	internal static unsafe void BulletinPanelVector_PopBack(std.ef* vector)
	{
		AbstractBulletinPanel*** fields = (AbstractBulletinPanel***)vector;
		fields[1] = fields[1] - 1;
	}

	internal static unsafe RealTimeWindow** RealTimeWindowIterator_Value(std.ec* iterator)
	{
		// The stored RealTimeWindow pointer sits 8 bytes into the node the iterator's first slot
		// points at.
		return (RealTimeWindow**)(*(byte**)iterator + 8);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ListIterator_NotEqual(std.ea* iterator, std.ea* _Right)
	{
		// Iterators are equal when their first slots point at the same node, and nothing else is
		// compared.
		return *(void**)iterator != *(void**)_Right;
	}

	internal static unsafe void RealTimeWindowListValue_FreeHead(std.ej* listValue)
	{
		// Deletes the node held in slot 0. RealTimeWindowList_Construct passes the list itself as
		// this value, so for such a list this frees the node dlz stored there.
		delete(*(void**)listValue);
	}

	/// <summary>
	/// Releases the buffer through fmb and delete, then nulls all three slots so a later Tidy or
	/// Destruct finds nothing to free. A freshly constructed vector has a null begin, so this does
	/// nothing for it.
	/// </summary>
	internal static unsafe void SummaryLabelVector_Tidy(std.ed* vector)
	{
		void** fields = (void**)vector;
		if (fields[0] != null)
		{
			fmb((std._Container_base0*)vector);
			delete(fields[0]);
			fields[0] = null;
			fields[1] = null;
			fields[2] = null;
		}
	}

	internal static unsafe void IntVector_Tidy(std.ee* vector)
	{
		void** fields = (void**)vector;
		if (fields[0] != null)
		{
			fmb((std._Container_base0*)vector);
			delete(fields[0]);
			fields[0] = null;
			fields[1] = null;
			fields[2] = null;
		}
	}

	internal static unsafe void BulletinPanelVector_Tidy(std.ef* vector)
	{
		void** fields = (void**)vector;
		if (fields[0] != null)
		{
			fmb((std._Container_base0*)vector);
			delete(fields[0]);
			fields[0] = null;
			fields[1] = null;
			fields[2] = null;
		}
	}

	internal static unsafe SummaryLabel** SummaryLabel_MoveRange(SummaryLabel** _First, SummaryLabel** _Last, SummaryLabel** _Dest, std.ek* allocator, SummaryLabel** valueTag, std._Scalar_ptr_iterator_tag category)
	{
		// Copies count elements of 4 bytes each with memmove, so overlapping source and
		// destination ranges are handled. With 3 elements it moves 12 bytes and returns _Dest + 3,
		// the end of the copied range. The byte count takes each pointer as 4 bytes.
		uint count = (uint)(_Last - _First);
		return (SummaryLabel**)((byte*)memmove(_Dest, _First, count * 4u) + count * 4u);
	}

	internal static unsafe int* Int_MoveRange(int* _First, int* _Last, int* _Dest, std.el* allocator, int* valueTag, std._Scalar_ptr_iterator_tag category)
	{
		uint count = (uint)(_Last - _First);
		// For ints, 4 bytes is the size of a C# int, so the same count*4 arithmetic applies.
		return (int*)((byte*)memmove(_Dest, _First, count * 4u) + count * 4u);
	}

	internal static unsafe AbstractBulletinPanel** BulletinPanel_MoveRange(AbstractBulletinPanel** _First, AbstractBulletinPanel** _Last, AbstractBulletinPanel** _Dest, std.em* allocator, AbstractBulletinPanel** valueTag, std._Scalar_ptr_iterator_tag category)
	{
		uint count = (uint)(_Last - _First);
		return (AbstractBulletinPanel**)((byte*)memmove(_Dest, _First, count * 4u) + count * 4u);
	}

	/// <summary>
	/// Same layout again for AbstractBar pointers. In Tidy, delete is applied only to the pointer
	/// buffer in slot 0.
	/// </summary>
	internal static unsafe std.ex* BarVector_Construct(std.ex* vector)
	{
		void** fields = (void**)vector;
		fields[0] = null;
		fields[1] = null;
		fields[2] = null;
		return vector;
	}

	internal static unsafe void BarVector_Destruct(std.ex* vector)
	{
		BarVector_Tidy(vector);
	}

	internal static unsafe uint BarVector_Size(std.ex* vector)
	{
		AbstractBar*** fields = (AbstractBar***)vector;
		return (uint)(fields[1] - fields[0]);
	}

	internal static unsafe AbstractBar** BarVector_At(std.ex* vector, uint _Pos)
	{
		AbstractBar*** fields = (AbstractBar***)vector;
		return fields[0] + _Pos;
	}

	internal static unsafe void BarVector_PopBack(std.ex* vector)
	{
		AbstractBar*** fields = (AbstractBar***)vector;
		fields[1] = fields[1] - 1;
	}

	internal static unsafe void BarVector_Tidy(std.ex* vector)
	{
		void** fields = (void**)vector;
		if (fields[0] != null)
		{
			fmb((std._Container_base0*)vector);
			delete(fields[0]);
			fields[0] = null;
			fields[1] = null;
			fields[2] = null;
		}
	}

	internal static unsafe AbstractBar** Bar_MoveRange(AbstractBar** _First, AbstractBar** _Last, AbstractBar** _Dest, std.ey* allocator, AbstractBar** valueTag, std._Scalar_ptr_iterator_tag category)
	{
		uint count = (uint)(_Last - _First);
		return (AbstractBar**)((byte*)memmove(_Dest, _First, count * 4u) + count * 4u);
	}

	internal static void EmptyStub2()
	{
	}

	internal static unsafe int DeleteFile(sbyte* lpFileName)
	{
		// Forwards to the ANSI Win32 call, so the name is a narrow byte string, and the result is
		// nonzero on success.
		return DeleteFileA(lpFileName);
	}

	internal static unsafe int CopyFile(sbyte* lpExistingFileName, sbyte* lpNewFileName, int bFailIfExists)
	{
		// A nonzero bFailIfExists makes the copy fail when the target already exists.
		return CopyFileA(lpExistingFileName, lpNewFileName, bFailIfExists);
	}

	internal static unsafe void DateList_Destruct(DateList* list)
	{
		edz((Longs*)list);
	}

	internal static void EmptyStub3()
	{
	}

	/// <summary>
	/// Copies everything before the last backslash into tmpStr. For C:\data\x.wlk the last
	/// backslash is at index 7, giving C:\data. With no backslash, or only one at index 0,
	/// lastSeparator stays 0 and the result is empty. tmpStr needs lastSeparator + 1 bytes.
	/// </summary>
	internal static unsafe sbyte* GetPathDirectory(sbyte* path, sbyte* tmpStr)
	{
		int lastSeparator = 0;
		// strlen is evaluated again on every pass, so the cost grows with the square of the path
		// length.
		for (int i = 0; (uint)i < strlen(path); i++)
		{
			if (path[i] == '\\')
			{
				lastSeparator = i;
			}
		}
		int length;
		for (length = 0; length < lastSeparator; length++)
		{
			tmpStr[length] = path[length];
		}
		tmpStr[length] = 0;
		return tmpStr;
	}

	internal static unsafe void HeaderBlock5_1_Construct(HeaderBlock5_1* header)
	{
		// Zeroes all 208 header bytes, then writes a seven-character signature into bytes 0 to 6
		// and sets byte 14 to 1. Every other byte stays zero.
		memset(header, 0, 208u);
		sbyte* bytes = (sbyte*)header;
		bytes[0] = (sbyte)'W';
		bytes[1] = (sbyte)'D';
		bytes[2] = (sbyte)'A';
		bytes[3] = (sbyte)'T';
		bytes[4] = (sbyte)'1';
		bytes[5] = (sbyte)'.';
		bytes[6] = (sbyte)'0';
		bytes[14] = 1;
	}

	internal static unsafe int HeaderBlock5_1_Read(HeaderBlock5_1* header, int fd)
	{
		// Origin 0 seeks from the start of the file, so the header is always read from offset 0.
		// Returns -1 if the seek fails, otherwise _read's count, which is itself -1 on a read
		// error.
		if (_lseek(fd, 0, 0) < 0)
		{
			return -1;
		}
		return _read(fd, header, 208u);
	}

	internal static unsafe int HeaderBlock5_1_Write(HeaderBlock5_1* header, int fd)
	{
		// Uses the same seek as Read, so writing overwrites the first 208 bytes in place.
		if (_lseek(fd, 0, 0) < 0)
		{
			return -1;
		}
		return _write(fd, header, 208u);
	}

	internal static unsafe int DatabaseConverter_Close(DatabaseConverter* converter)
	{
		// The handle is at offset 1260. Only positive handles are closed, and -1 is stored
		// afterwards so a second Close does nothing. The result is 1 either way.
		int* fileHandle = (int*)((byte*)converter + 1260);
		if (*fileHandle > 0)
		{
			close(*fileHandle);
			*fileHandle = -1;
		}
		return 1;
	}

	internal static unsafe void DailySummary1Object_Destruct(DailySummary1Object* summary)
	{
	}

	internal static unsafe void DailySummary2Object_Destruct(DailySummary2Object* summary)
	{
	}

	internal static unsafe int DatabaseConverter_GetNumRecords(DatabaseConverter* converter)
	{
		return *(int*)((byte*)converter + 1256);
	}

	internal static unsafe sbyte* DatabaseConverter_GetTargetPath(DatabaseConverter* converter)
	{
		// String fields sit 260 bytes apart: source path at 8, target path at 268, source
		// extension at 528, target extension at 788, with the header at 1048.
		return (sbyte*)converter + 268;
	}

	internal static unsafe sbyte* DatabaseConverter_GetSourceExtension(DatabaseConverter* converter)
	{
		return (sbyte*)converter + 528;
	}

	internal static unsafe sbyte* DatabaseConverter_GetSourcePath(DatabaseConverter* converter)
	{
		return (sbyte*)converter + 8;
	}

	internal static unsafe void DatabaseConverter_GetVersion(DatabaseConverter* converter, int* versionNo, int* revisionNo)
	{
		// The digits are read as text, and atoi stops at the first non-digit. Header bytes 1.0
		// starting at offset 4 give version 1, and the 0 at offset 6 gives revision 0.
		sbyte* header = (sbyte*)converter + 1048;
		*versionNo = atoi(header + 4);
		*revisionNo = atoi(header + 6);
	}

	internal static unsafe void DatabaseConverter_SetTargetPath(DatabaseConverter* converter, sbyte* path)
	{
		// strcpy does not bound the copy, so path must fit in 260 bytes with its terminator or it
		// runs into the next field. The same holds for the other setters.
		strcpy((sbyte*)converter + 268, path);
	}

	internal static unsafe void DatabaseConverter_SetSourceExtension(DatabaseConverter* converter, sbyte* ext)
	{
		strcpy((sbyte*)converter + 528, ext);
	}

	internal static unsafe void DatabaseConverter_SetSourcePath(DatabaseConverter* converter, sbyte* path)
	{
		strcpy((sbyte*)converter + 8, path);
	}

	internal static unsafe int DatabaseConverter_ReadRecord(DatabaseConverter* converter, WeatherRecord5_1* wR)
	{
		byte* fields = (byte*)converter;
		// Reads the record size stored at offset 4 into the record starting 4 bytes in, from the
		// current file position. Only -1 from _read counts as failure, so a short read or end of
		// file (0 bytes) still returns 1.
		int bytesRead = _read(*(int*)(fields + 1260), (byte*)wR + 4, (uint)(*(int*)(fields + 4)));
		return bytesRead == -1 ? 0 : 1;
	}

	internal static unsafe void WeatherDataObject_Destruct(WeatherDataObject* data)
	{
	}

	internal static unsafe int DatabaseConverter_SeekRecord(DatabaseConverter* converter, int recNo)
	{
		byte* fields = (byte*)converter;
		// Records follow the 208-byte header, so record recNo starts at recNo * size + 208. With
		// 100-byte records, record 2 starts at 408. Returns 0 on success and -1 on failure, unlike
		// ReadRecord's 1 and 0.
		if (_lseek(*(int*)(fields + 1260), recNo * *(int*)(fields + 4) + 208, 0) == -1)
		{
			return -1;
		}
		return 0;
	}

	internal static unsafe void DatabaseConverter_SetTargetExtension(DatabaseConverter* converter, sbyte* ext)
	{
		strcpy((sbyte*)converter + 788, ext);
	}

	internal static unsafe PalmDatabaseImporter* PalmDatabaseImporter_Construct(PalmDatabaseImporter* importer)
	{
		return importer;
	}

	internal static unsafe int PalmDatabaseImporter_Open(PalmDatabaseImporter* importer, sbyte* name)
	{
		// The descriptor is kept in the importer's first int. The result is 1 when the open
		// succeeds and 0 when _open returned -1.
		int* fileHandle = (int*)importer;
		*fileHandle = _open(name, 32770, 384);
		return *fileHandle == -1 ? 0 : 1;
	}

	internal static void copyDirectory(string Src, string Dst)
	{
		// Dst must not be empty, since its last character is read. The separator is added so entry
		// names can be appended directly.
		if (Dst[Dst.Length - 1] != Path.DirectorySeparatorChar)
		{
			Dst = Dst + Path.DirectorySeparatorChar;
		}
		if (!Directory.Exists(Dst))
		{
			Directory.CreateDirectory(Dst);
		}
		// Subdirectories recurse into matching subfolders of Dst, and files replace any existing
		// copy because File.Copy is given true.
		foreach (string entry in Directory.GetFileSystemEntries(Src))
		{
			if (Directory.Exists(entry))
			{
				copyDirectory(entry, Dst + Path.GetFileName(entry));
			}
			else
			{
				File.Copy(entry, Dst + Path.GetFileName(entry), true);
			}
		}
	}

	internal static int HaveOldStations()
	{
		string currentDirectory = Directory.GetCurrentDirectory();
		string[] entries;
		try
		{
			// The search is in a Weatherlink folder at the root of the current directory's drive,
			// for example C:\Weatherlink when running from C:\apps\x. Only a missing folder
			// becomes 0, and other exceptions reach the caller.
			entries = Directory.GetFileSystemEntries(Path.GetPathRoot(currentDirectory) + "Weatherlink");
		}
		catch (DirectoryNotFoundException)
		{
			return 0;
		}
		int stationCount = 0;
		foreach (string entry in entries)
		{
			// A subfolder counts as a station only if it holds station.cfg. Plain files and other
			// folders are ignored.
			if (Directory.Exists(entry) && File.Exists(entry + Path.DirectorySeparatorChar + "station.cfg"))
			{
				stationCount++;
			}
		}
		return stationCount;
	}

	internal static void CopyOldStations()
	{
		string currentDirectory = Directory.GetCurrentDirectory();
		// If the current directory already holds any station folder, the method returns before
		// copying, so existing stations are not overwritten.
		foreach (string entry in Directory.GetFileSystemEntries(currentDirectory))
		{
			if (Directory.Exists(entry) && File.Exists(entry + Path.DirectorySeparatorChar + "station.cfg"))
			{
				return;
			}
		}
		// Unlike in HaveOldStations, a missing Weatherlink folder is not caught here.
		string[] oldEntries = Directory.GetFileSystemEntries(Path.GetPathRoot(currentDirectory) + "Weatherlink");
		foreach (string oldEntry in oldEntries)
		{
			if (Directory.Exists(oldEntry) && File.Exists(oldEntry + Path.DirectorySeparatorChar + "station.cfg"))
			{
				// Each station folder keeps its name under the current directory.
				copyDirectory(oldEntry, currentDirectory + Path.DirectorySeparatorChar + Path.GetFileName(oldEntry));
			}
		}
	}

	internal static unsafe DataListElement* DataListElement_GetNext(DataListElement* element)
	{
		// The next element is the element's first slot, the same one DataListElement_Destruct
		// follows.
		return *(DataListElement**)element;
	}

	internal static void EmptyStub4()
	{
	}

	internal static unsafe DataVariable* DataVariable_Construct(DataVariable* variable)
	{
		// Slot 0 starts at -1. Slots 1 to 4 are the four string pointers and 12 to 15 their
		// capacities, so null pointers and zero capacities make SetString allocate on first use
		// and make Destruct skip them. Slot 16, byte offset 64, is the next variable.
		int* fields = (int*)variable;
		fields[0] = -1;
		fields[2] = 0;
		fields[1] = 0;
		fields[4] = 0;
		fields[3] = 0;
		fields[5] = 0;
		fields[16] = 0;
		fields[13] = 0;
		fields[12] = 0;
		fields[15] = 0;
		fields[14] = 0;
		return variable;
	}

	internal static unsafe void DataVariable_Destruct(DataVariable* variable)
	{
		sbyte** strings = (sbyte**)variable;
		// Frees each string that was set, then destroys and deletes the next variable. Destroying
		// the head releases the whole chain by recursion, one level per variable.
		for (int i = 1; i <= 4; i++)
		{
			if (strings[i] != null)
			{
				flw(strings[i]);
			}
		}
		DataVariable* next = *(DataVariable**)((byte*)variable + 64);
		if (next != null)
		{
			DataVariable_Destruct(next);
			delete(next);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool DataVariable_SetString(DataVariable* variable, DataVariableStrings strSel, sbyte* s)
	{
		byte* fields = (byte*)variable;
		int size = (int)strlen(s) + 1;
		sbyte** text;
		int* capacity;
		// Each selector maps to a pointer and its capacity, 44 bytes apart: Name 4/48,
		// Abbreviation 8/52, Description 12/56, Units 16/60. An unknown selector returns false
		// with nothing changed.
		switch (strSel)
		{
		case DataVariableStrings.Name:
			text = (sbyte**)(fields + 4);
			capacity = (int*)(fields + 48);
			break;
		case DataVariableStrings.Abbreviation:
			text = (sbyte**)(fields + 8);
			capacity = (int*)(fields + 52);
			break;
		case DataVariableStrings.Units:
			text = (sbyte**)(fields + 16);
			capacity = (int*)(fields + 60);
			break;
		case DataVariableStrings.Description:
			text = (sbyte**)(fields + 12);
			capacity = (int*)(fields + 56);
			break;
		default:
			return false;
		}
		// Capacity is the buffer size, not the string length, and a buffer is replaced only when
		// the new size is larger. With capacity 10, "Temperature" (size 12) gets a new 12-byte
		// buffer, and a later "Temp" (size 5) reuses it while capacity stays 12.
		if (*capacity != 0)
		{
			if (size > *capacity)
			{
				flw(*text);
				*text = (sbyte*)fmn((uint)size);
				*capacity = size;
			}
		}
		else
		{
			*text = (sbyte*)fmn((uint)size);
			*capacity = size;
		}
		strcpy(*text, s);
		return true;
	}

	internal static unsafe sbyte* DataVariable_GetString(DataVariable* variable, DataVariableStrings strSel, sbyte* s)
	{
		byte* fields = (byte*)variable;
		sbyte** text;
		switch (strSel)
		{
		case DataVariableStrings.Name:
			text = (sbyte**)(fields + 4);
			break;
		case DataVariableStrings.Abbreviation:
			text = (sbyte**)(fields + 8);
			break;
		case DataVariableStrings.Units:
			text = (sbyte**)(fields + 16);
			break;
		case DataVariableStrings.Description:
			text = (sbyte**)(fields + 12);
			break;
		default:
			return null;
		}
		// With a caller buffer, the text is copied and that buffer returned, so it must hold the
		// whole string. Without one, the variable's own buffer is returned; it stays owned by the
		// variable and is replaced when a longer string is set.
		if (s != null)
		{
			strcpy(s, *text);
			return s;
		}
		return *text;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool DataVariable_SetColor(DataVariable* variable, DataVariableColors selColor, uint color)
	{
		byte* fields = (byte*)variable;
		// The four colors are ints at offsets 28, 32, 36 and 40, and an unknown selector returns
		// false.
		switch (selColor)
		{
		case DataVariableColors.Plot:
			*(int*)(fields + 28) = (int)color;
			return true;
		case DataVariableColors.Fill:
			*(int*)(fields + 32) = (int)color;
			return true;
		case DataVariableColors.High:
			*(int*)(fields + 36) = (int)color;
			return true;
		case DataVariableColors.Low:
			*(int*)(fields + 40) = (int)color;
			return true;
		}
		return false;
	}

	internal static unsafe uint DataVariable_GetColor(DataVariable* variable, DataVariableColors selColor)
	{
		byte* fields = (byte*)variable;
		// An unknown selector returns 0, which cannot be told apart from a stored color of 0.
		switch (selColor)
		{
		case DataVariableColors.Plot:
			return (uint)(*(int*)(fields + 28));
		case DataVariableColors.Fill:
			return (uint)(*(int*)(fields + 32));
		case DataVariableColors.High:
			return (uint)(*(int*)(fields + 36));
		case DataVariableColors.Low:
			return (uint)(*(int*)(fields + 40));
		default:
			return 0u;
		}
	}

	internal static unsafe DataSet* DataSet_Construct(DataSet* dataSet)
	{
		// Slot 0 is the name and slot 1 its capacity, slot 2 the first variable and slot 6 the
		// next set. All start at zero, so Destruct and Clear find nothing to free.
		int* fields = (int*)dataSet;
		fields[0] = 0;
		fields[1] = 0;
		fields[3] = 0;
		fields[2] = 0;
		fields[4] = 0;
		fields[5] = 0;
		fields[6] = 0;
		return dataSet;
	}

	internal static unsafe void DataSet_Destruct(DataSet* dataSet)
	{
		// Frees the variable chain, then the name, then every later set by recursion.
		DataVariable* firstVariable = *(DataVariable**)((byte*)dataSet + 8);
		if (firstVariable != null)
		{
			DataVariable_Destruct(firstVariable);
			delete(firstVariable);
		}
		sbyte* name = *(sbyte**)dataSet;
		if (name != null)
		{
			flw(name);
		}
		DataSet* next = *(DataSet**)((byte*)dataSet + 24);
		if (next != null)
		{
			DataSet_Destruct(next);
			delete(next);
		}
	}

	internal static unsafe void DataSet_Clear(DataSet* dataSet)
	{
		// Unlike Destruct, Clear keeps the name and its capacity.
		byte* fields = (byte*)dataSet;
		DataVariable* firstVariable = *(DataVariable**)(fields + 8);
		if (firstVariable != null)
		{
			DataVariable_Destruct(firstVariable);
			delete(firstVariable);
		}
		*(int*)(fields + 12) = 0;
		*(int*)(fields + 8) = 0;
		*(int*)(fields + 16) = 0;
		*(int*)(fields + 20) = 0;
		// Clear also frees every set after this one through offset 24, as Destruct does.
		DataSet* next = *(DataSet**)(fields + 24);
		if (next != null)
		{
			DataSet_Destruct(next);
			delete(next);
		}
		*(int*)(fields + 24) = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool DataSet_SetName(DataSet* dataSet, sbyte* s)
	{
		int size = (int)strlen(s) + 1;
		sbyte** name = (sbyte**)dataSet;
		int* capacity = (int*)((byte*)dataSet + 4);
		// Here the name pointer, not the capacity, decides whether a buffer exists, so the
		// capacity is read only once a name is set. Growth follows the same rule as
		// DataVariable_SetString.
		if (*name != null)
		{
			if (size > *capacity)
			{
				flw(*name);
				*name = (sbyte*)fmn((uint)size);
				*capacity = size;
			}
		}
		else
		{
			*name = (sbyte*)fmn((uint)size);
			*capacity = size;
		}
		strcpy(*name, s);
		return true;
	}

	internal static unsafe sbyte* DataSet_GetName(DataSet* dataSet, sbyte* s)
	{
		// Follows the same copy-or-return rule as DataVariable_GetString.
		sbyte* name = *(sbyte**)dataSet;
		if (s != null)
		{
			strcpy(s, name);
			return s;
		}
		return name;
	}

	internal static unsafe DataSets* DataSets_Construct(DataSets* dataSets)
	{
		*(int*)((byte*)dataSets + 8) = 0;
		// Offset 8 is zeroed first so Clear finds no set chain to free in fresh memory. The name
		// pointer is zeroed afterwards, and the capacity at 4 is read by SetName only once a name
		// exists.
		DataSets_Clear(dataSets);
		*(int*)dataSets = 0;
		return dataSets;
	}

	internal static unsafe void DataSets_Destruct(DataSets* dataSets)
	{
		DataSet* firstSet = *(DataSet**)((byte*)dataSets + 8);
		if (firstSet != null)
		{
			DataSet_Destruct(firstSet);
			delete(firstSet);
		}
		sbyte* name = *(sbyte**)dataSets;
		if (name != null)
		{
			flw(name);
		}
	}

	internal static unsafe void DataSets_Clear(DataSets* dataSets)
	{
		byte* fields = (byte*)dataSets;
		// Frees the set chain but keeps the name.
		DataSet* firstSet = *(DataSet**)(fields + 8);
		if (firstSet != null)
		{
			DataSet_Destruct(firstSet);
			delete(firstSet);
		}
		*(int*)(fields + 12) = 0;
		*(int*)(fields + 8) = 0;
		*(int*)(fields + 16) = 0;
		*(int*)(fields + 20) = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool DataSets_SetName(DataSets* dataSets, sbyte* s)
	{
		int size = (int)strlen(s) + 1;
		sbyte** name = (sbyte**)dataSets;
		int* capacity = (int*)((byte*)dataSets + 4);
		if (*name != null)
		{
			if (size > *capacity)
			{
				flw(*name);
				*name = (sbyte*)fmn((uint)size);
				*capacity = size;
			}
		}
		else
		{
			*name = (sbyte*)fmn((uint)size);
			*capacity = size;
		}
		strcpy(*name, s);
		return true;
	}

	internal static unsafe sbyte* DataSets_GetName(DataSets* dataSets, sbyte* s)
	{
		sbyte* name = *(sbyte**)dataSets;
		if (s != null)
		{
			strcpy(s, name);
			return s;
		}
		return name;
	}

	internal static unsafe DataVariable* DataSets_GetVariable(DataSets* dataSets, int setIndex, int varIndex)
	{
		// Passes setIndex to dpo, then passes the set it returns and varIndex to dpi. Neither
		// index is checked here.
		DataSet* dataSet = dpo(dataSets, setIndex);
		return dpi(dataSet, varIndex);
	}

	internal static unsafe DataListElement* DataListElement_Construct(DataListElement* element, DataSets* _pDSs)
	{
		// The set and variable indices at 12 and 16 start at -1, and the next pointer and the slot
		// at 4 start at 0. The DataSets pointer at 8 is stored but not freed by Destruct.
		byte* fields = (byte*)element;
		*(int*)(fields + 16) = -1;
		*(int*)(fields + 12) = -1;
		*(sbyte*)(fields + 20) = 0;
		*(int*)(fields + 4) = 0;
		*(int*)fields = 0;
		*(DataSets**)(fields + 8) = _pDSs;
		DataListElement_ResetHighLow(element);
		return element;
	}

	internal static unsafe void DataListElement_Destruct(DataListElement* element)
	{
		// Only the following elements are destroyed, recursively, one level per element.
		DataListElement* next = *(DataListElement**)element;
		if (next != null)
		{
			DataListElement_Destruct(next);
			delete(next);
		}
	}

	internal static unsafe void DataListElement_ResetHighLow(DataListElement* element)
	{
		// The high starts at -32768 and the low at 32767, so the first UpdateHighLow moves both.
		// After a reset, 12.5 sets high and low to 12.5 and returns true.
		byte* fields = (byte*)element;
		*(float*)(fields + 28) = 32767f;
		*(float*)(fields + 24) = -32768f;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool DataListElement_UpdateHighLow(DataListElement* element, float value)
	{
		float* high = (float*)((byte*)element + 24);
		float* low = (float*)((byte*)element + 28);
		bool changed = false;
		// A value outside the reset range moves only one side. For example, -40000 becomes the low
		// while the high stays -32768 until a larger value arrives.
		if (value > *high)
		{
			*high = value;
			changed = true;
		}
		if (value < *low)
		{
			*low = value;
			changed = true;
		}
		return changed;
	}

	internal static unsafe float DataListElement_GetHighLow(DataListElement* element, [MarshalAs(UnmanagedType.U1)] bool getHigh)
	{
		byte* fields = (byte*)element;
		// true reads the high at 24, and false reads the low at 28.
		return getHigh ? *(float*)(fields + 24) : *(float*)(fields + 28);
	}

	internal static unsafe DataVariable* DataListElement_GetVariable(DataListElement* element)
	{
		byte* fields = (byte*)element;
		DataSets* dataSets = *(DataSets**)(fields + 8);
		// Without a DataSets there is nothing to search, so null is returned. Otherwise the stored
		// indices, -1 until set, are passed on as they are.
		if (dataSets == null)
		{
			return null;
		}
		return DataSets_GetVariable(dataSets, *(int*)(fields + 12), *(int*)(fields + 16));
	}

	internal static unsafe DataList* DataList_Construct(DataList* list, DataSets* _pDSs)
	{
		int* fields = (int*)list;
		fields[0] = 0;
		fields[1] = 0;
		fields[2] = 0;
		// Slots 0 to 2 are zeroed before ResetDataList runs, and slot 6 is written after it
		// returns, so it is zero whatever that call leaves there.
		ResetDataList(list, _pDSs);
		fields[6] = 0;
		return list;
	}
}
