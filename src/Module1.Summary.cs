internal partial class Module1
{
	/// <summary>
	/// Resets a DailySummary1 block the way euq resets the second half: tag 2, minutes -1, the
	/// highs and lows evu turns from 32767 to -32768 at 32767, the other shorts @30..84 at -32768,
	/// the short @86 at 255 (euo reads only its low byte), the bytes @80, @81 and @88 at 255 and
	/// the 18 packed times @89..115 as triples 0, 0, 0x88.
	/// </summary>
	internal static unsafe void etq(DailySummary1Object* a)
	{
		byte* fields = (byte*)a;
		*(sbyte*)(fields + 28) = 2;
		*(short*)(fields + 4) = -1;
		for (int offset = 30; offset < 86; offset += 2)
		{
			if (offset != 80)
			{
				*(short*)(fields + offset) = -32768;
			}
		}
		*(short*)(fields + 34) = 32767;
		*(short*)(fields + 36) = 32767;
		*(short*)(fields + 44) = 32767;
		*(short*)(fields + 46) = 32767;
		*(short*)(fields + 50) = 32767;
		*(short*)(fields + 54) = 32767;
		*(short*)(fields + 58) = 32767;
		*(short*)(fields + 60) = 32767;
		*(short*)(fields + 62) = 32767;
		*(short*)(fields + 68) = 32767;
		fields[80] = 255;
		fields[81] = 255;
		fields[88] = 255;
		*(short*)(fields + 86) = 255;
		for (int offset = 89; offset < 116; offset += 3)
		{
			fields[offset] = 0;
			fields[offset + 1] = 0;
			fields[offset + 2] = 0x88;
		}
	}
}
