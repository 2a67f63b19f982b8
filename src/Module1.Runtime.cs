/*
 * Binds the C runtime and Win32 functions that the rest of Module1 calls through raw pointers, and
 * wraps malloc and free under the allocation names other members use. The msvcrt imports use
 * Cdecl, while the Windows imports keep the default calling convention and take strings as sbyte*
 * bytes. Memory from @new or fmn comes from malloc and goes back through delete, flw or free, not
 * Marshal.FreeHGlobal. A failed allocation comes back as null, which eed turns into -1 and dlz,
 * through flz, into an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// msvcrt exports these with the C calling convention, where the caller clears the stack, so
	/// each import names Cdecl. SuppressUnmanagedCodeSecurity skips the runtime's stack-walk
	/// permission check on every call.
	/// </summary>
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe uint strlen(sbyte* p0);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe sbyte* strcpy(sbyte* p0, sbyte* p1);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe void* memset(void* p0, int p1, uint p2);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe void* memmove(void* p0, void* p1, uint p2);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int atoi(sbyte* p0);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe void* malloc(uint p0);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe void free(void* p0);
	/// <summary>
	/// _open returns a file descriptor, or -1 on failure; p1 holds the open flags and p2 the
	/// permission mode used when a file is created.
	/// </summary>
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int _open(sbyte* p0, int p1, int p2);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int _read(int p0, void* p1, uint p2);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int _write(int p0, void* p1, uint p2);
	/// <summary>
	/// _lseek moves by a 32-bit offset from origin p2 (0 start, 1 current position, 2 end) and
	/// returns the new position, or -1.
	/// </summary>
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal int _lseek(int p0, int p1, int p2);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal int close(int p0);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe long _time64(long* p0);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal double sin(double p0);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal double cos(double p0);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal double exp(double p0);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal double floor(double p0);
	[DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl), SuppressUnmanagedCodeSecurity]
	extern static internal double pow(double p0, double p1);

	/// <summary>
	/// DeleteFileA returns zero on failure.
	/// </summary>
	[DllImport("kernel32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int DeleteFileA(sbyte* p0);
	[DllImport("kernel32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int CopyFileA(sbyte* p0, sbyte* p1, int p2);
	[DllImport("kernel32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int CreateDirectoryA(sbyte* p0, _SECURITY_ATTRIBUTES* p1);
	[DllImport("kernel32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int SetCurrentDirectoryA(sbyte* p0);
	[DllImport("user32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int DispatchMessageA(tagMSG* p0);
	[DllImport("user32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int EndDialog(HWND__* p0, int p1);
	[DllImport("user32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe void* SetCursor(void* p0);
	[DllImport("user32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int DestroyWindow(HWND__* p0);
	[DllImport("user32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal int GetSystemMetrics(int p0);
	/// <summary>
	/// GetWindowRect fills four ints as left, top, right, bottom, and CenterWindow subtracts them
	/// to get the width and height.
	/// </summary>
	[DllImport("user32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int GetWindowRect(HWND__* p0, int* p1);
	[DllImport("user32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int MoveWindow(HWND__* p0, int p1, int p2, int p3, int p4, int p5);
	[DllImport("user32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int WinHelpA(HWND__* p0, sbyte* p1, uint p2, uint p3);
	[DllImport("gdi32.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int DeleteObject(void* p0);
	[DllImport("wininet.dll"), SuppressUnmanagedCodeSecurity]
	extern static internal unsafe int FtpSetCurrentDirectoryA(void* p0, sbyte* p1);

	internal static int tell(int _FileHandle)
	{
		// Seeking 0 bytes from the current position moves nothing and returns where the descriptor
		// stands, or -1.
		return _lseek(_FileHandle, 0, 1);
	}

	internal static unsafe void* @new(uint _Size)
	{
		// Unlike C++ new, this returns null when malloc fails instead of throwing, so dlz checks
		// the result and calls flz.
		return malloc(_Size);
	}

	internal static unsafe void delete(void* _Ptr)
	{
		free(_Ptr);
	}

	internal static unsafe void* fmn(uint _Size)
	{
		// This is the same malloc as @new; eed takes a null result as failure and returns -1 with
		// its storage untouched.
		return malloc(_Size);
	}

	internal static unsafe void flw(void* _Ptr)
	{
		free(_Ptr);
	}

	/// <summary>
	/// Raises the managed OutOfMemoryException for dlz, which has no error code to return.
	/// </summary>
	internal static void flz()
	{
		throw new OutOfMemoryException();
	}

	internal static unsafe void fmb(std._Container_base0* _Container)
	{
	}
}
