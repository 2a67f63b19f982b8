using static WatchLinkWeatLinkService.Module1;

internal partial class Module1
{
	/// <summary>
	/// Copies the SunriseSunset's zone hours (@56), use-DST (@68), manual-DST-on (@69) and
	/// manual-mode (@70) settings into the dialog's working copy; -1 when there is no
	/// SunriseSunset.
	/// </summary>
	internal static unsafe int exd(DaylightHours* a)
	{
		byte* sun = (byte*)a->pSunriseSunset;
		if (sun == null)
		{
			return -1;
		}
		a->zoneHours = *(float*)(sun + 56);
		a->useDst = sun[68];
		a->manualDst = sun[69];
		a->manualMode = sun[70];
		return 0;
	}

	/// <summary>
	/// Time zones run from -12 to +14 hours; -1 keeps the dialog open.
	/// </summary>
	internal static unsafe int exe(DaylightHours* a)
	{
		if (a->zoneHours < -12f || a->zoneHours > 14f)
		{
			return -1;
		}
		return 0;
	}

	internal static unsafe void exf(DaylightHours* a)
	{
		byte* sun = (byte*)a->pSunriseSunset;
		*(float*)(sun + 56) = a->zoneHours;
		sun[68] = a->useDst;
		sun[69] = a->manualDst;
		sun[70] = a->manualMode;
	}

	/// <summary>
	/// Sets the daylight shift of the SunriseSunset's DaylightSavingsCalc (@76) to +60 minutes,
	/// which automatic mode adds inside daylight time.
	/// </summary>
	internal static unsafe void exg(DaylightHours* a)
	{
		faf((DaylightSavingsCalc*)((byte*)a->pSunriseSunset + 76), 1);
	}

	/// <summary>
	/// MyDialogBox's default procedure: 0, the message is not handled.
	/// </summary>
	internal static unsafe int ehg(MyDialogBox* a, HWND__* hWnd, uint message, uint wParam, int lParam)
	{
		return 0;
	}

	/// <summary>
	/// MyDialogBox's destructor: the box owns nothing to free.
	/// </summary>
	internal static unsafe void ehd(MyDialogBox* a)
	{
	}

	internal static unsafe void CenterWindow(HWND__* hWnd)
	{
		int* rect = stackalloc int[4];
		GetWindowRect(hWnd, rect);
		int width = rect[2] - rect[0];
		int height = rect[3] - rect[1];
		MoveWindow(hWnd, (GetSystemMetrics(0) - width) / 2, (GetSystemMetrics(1) - height) / 2, width, height, 1);
	}

	/// <summary>
	/// Asks the help viewer for a topic: command and data go to WinHelpA, with no help file named.
	/// </summary>
	internal static unsafe void ShowHelp(HWND__* hWnd, uint a, uint b)
	{
		WinHelpA(hWnd, null, a, b);
	}
}
