/*
 * Reads and writes the fields of daily weather summary records through raw byte offsets, and adds
 * a few small helpers. A combined DailySummaryObject holds a first half at offset 0 and a second
 * half at offset 116. evq clears both halves. evr and evs copy a half in and set a state byte at
 * 377 from the two dates. evu turns running sums and counts into averaged fields, but only when
 * that state is 0 and the edit flag at 376 is set. Several tables pack two 12-bit values into
 * three bytes, and -32768 serves as a sentinel. The remaining code adjusts sunrise times, computes
 * the equation of time, runs a dialog, and wraps power, allocation and copy routines.
 */
using System;
using System.Runtime.InteropServices;
using static WatchLinkWeatLinkService.Module1;

internal partial class Module1
    {
    /// <summary>
    /// Stores a 12-bit time into slot tSel (0..17) of the packed table that starts at byte 89 of
    /// the first half. Each pair of slots shares three bytes: the even slot's low byte, then the
    /// odd slot's low byte, then a byte whose low nibble holds bits 8-11 of the even slot and whose
    /// high nibble holds those of the odd slot. Bits 12-15 of timeVal are dropped. Any other tSel
    /// returns false and writes nothing.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool etv(DailySummary1Object* a, DailySummary1TimeValues tSel, short timeVal)
        {
        bool b;
        // Odd tSel values take the second value of their three-byte group.
        bool flag = (int)tSel % 2 != 0;
        if (0 <= (int)tSel && (int)tSel <= 17)
            {
            byte num6 = (byte)(timeVal & 255);
            // Start of the group shared by the slot pair; e.g. tSel 5 gives (5/2)*3 = 6, so bytes
            // 95..97.
            int num4 = ((int)tSel / 2) * 3;
            byte num5;
            byte num7;
            if (flag)
                {
                *((byte*)a + 89 + (num4 + 1)) = num6;
                // For an odd slot, bits 8-11 move into the high nibble, and mask 15 keeps the even
                // neighbour's nibble. For tSel 5 and timeVal 0x5A7, byte 96 gets 0xA7 and byte 97
                // gets 0x5 in its top half.
                num5 = (byte)((timeVal & 3840) >> 4);
                num7 = 15;
                }
            else
                {
                *((byte*)a + 89 + num4) = num6;
                // For an even slot, bits 8-11 go into the low nibble, and mask 240 keeps the odd
                // neighbour's nibble. The shared byte is masked before the OR, so the old nibble
                // is cleared and the neighbour's nibble survives.
                num5 = (byte)((timeVal & 3840) >> 8);
                num7 = 240;
                }
            *((byte*)a + 89 + (num4 + 2)) = (byte)(*((byte*)a + 89 + (num4 + 2)) & num7);
            *((byte*)a + 89 + (num4 + 2)) = (byte)(*((byte*)a + 89 + (num4 + 2)) | num5);
            b = true;
            }
        else
            {
            b = false;
            }
        return b;
        }

    /// <summary>
    /// Returns the short at byte 76 in tenths, e.g. 253 gives 25.3. When standardUnits is false,
    /// the value also passes through fbt and, if dai is 3, is then multiplied by 3.6.
    /// </summary>
    internal static unsafe float eug(DailySummary1Object* a, WeatherDataID wVar, [MarshalAs(UnmanagedType.U1)] bool standardUnits)
        {
        float stemp;
        // The -32768 sentinel skips all scaling so callers can still recognise it.
        if (*(short*)((byte*)a + 76) == -32768)
            {
            stemp = (float)(-32768);
            }
        else
            {
            stemp = (float)(*(short*)((byte*)a + 76) / 10d);
            if (!standardUnits)
                {
                stemp = fbt(stemp);
                if (dai == 3)
                    {
                    stemp = (float)((double)stemp * 3.6);
                    }
                }
            }

            return stemp;
        }
 
    /// <summary>
    /// Hands the single byte at offset 88 of the first half to fbp.
    /// </summary>
    internal static unsafe float eum(DailySummary1Object* a, WeatherDataID wVar)
        {
        return fbp(*((byte*)a + 88));
        }

    /// <summary>
    /// Reads the short at offset 86 but keeps only its low byte before calling fbp, so 300 becomes
    /// 44.
    /// </summary>
    internal static unsafe float euo(DailySummary1Object* a, WeatherDataID wVar)
        {
        return fbp((byte)(*(short*)((byte*)a + 86)));
        }

    /// <summary>
    /// Resets a second-half record. Tag byte 28 becomes 3, which evs requires before copying. Most
    /// shorts get the -32768 sentinel, those at 44, 50, 54 and 60 get 32767, and the short at 30
    /// gets 0. The packed tables are refilled, and the leading short of the date at offset 4
    /// becomes -1.
    /// </summary>
    internal static unsafe void euq(DailySummary2Object* a)
        {
        *((sbyte*)a + 28) = 3;
        *((sbyte*)a + 29) = -1;
        *(short*)((byte*)a + 30) = 0;
        *(short*)((byte*)a + 32) = -32768;
        *(short*)((byte*)a + 34) = -32768;
        *(short*)((byte*)a + 36) = -32768;
        *(short*)((byte*)a + 38) = -32768;
        *(short*)((byte*)a + 40) = -32768;
        *(short*)((byte*)a + 42) = -32768;
        *(short*)((byte*)a + 44) = 32767;
        *(short*)((byte*)a + 46) = -32768;
        *(short*)((byte*)a + 52) = -32768;
        *(short*)((byte*)a + 48) = -32768;
        *(short*)((byte*)a + 54) = 32767;
        *(short*)((byte*)a + 50) = 32767;
        *(short*)((byte*)a + 56) = -32768;
        *(short*)((byte*)a + 103) = -32768;
        *(short*)((byte*)a + 58) = -32768;
        *(short*)((byte*)a + 60) = 32767;
        *(short*)((byte*)a + 62) = -32768;
        // Zeroes the 24 bytes at 64..87, which hold all 16 packed 12-bit direction counts read by
        // euz.
        int num2 = 0;
        while (num2 < 24)
            {
            *((sbyte*)a + 64 + num2) = 0;
            num2++;
            }
        num2 = 0;
        // Fills the five three-byte groups at 88..102 that evn reads. The shared byte -120 is
        // 0x88, so each slot decodes as 0 + 0x800 = 2048 rather than 0.
        while (num2 < 15)
            {
            *((sbyte*)a + 88 + num2) = 0;
            *((sbyte*)a + 88 + (num2 + 1)) = 0;
            *((sbyte*)a + 88 + (num2 + 2)) = -120;
            num2 += 3;
            }
        num2 = 0;
        // Writes six pairs of 0 and -128 into bytes 105..116, after which byte 117 gets -1.
        while (num2 < 12)
            {
            *((sbyte*)a + 105 + num2) = 0;
            *((sbyte*)a + 105 + (num2 + 1)) = -128;
            num2 += 2;
            }
        *((sbyte*)a + 105 + 1 * 12) = -1;
        *(short*)((byte*)a + 4) = -1;
        }


    /// <summary>
    /// Passes the short at offset 172 to fbe. evu fills that short from the double at 312, rounded
    /// to tenths.
    /// </summary>
    internal static unsafe float eut(DailySummaryObject* a)
        {
        return fbe(*(short*)((byte*)a + 172), true);
        }

    /// <summary>
    /// Passes the short at offset 219 to fbe. evu fills that short from the double at 320, rounded
    /// to tenths.
    /// </summary>
    internal static unsafe float euu(DailySummaryObject* a)
        {
        return fbe(*(short*)((byte*)a + 219), true);
        }
    /// <summary>
    /// Returns the raw short at offset 32 with no scaling.
    /// </summary>
    internal static unsafe short eux(DailySummary2Object* a)
        {
        return *(short*)((byte*)a + 32);
        }

    /// <summary>
    /// Reads the 12-bit count for dirCode (0..15) from the table at byte 64, using the same
    /// three-byte layout as etv. The result is the low byte plus one nibble of the shared byte
    /// shifted into bits 8-11, so it ranges 0..4095. Codes outside 0..15 give -32768.
    /// </summary>
    internal static unsafe short euz(DailySummary2Object* a, short dirCode)
        {
        short stemp;
        if (dirCode < 0 || dirCode > 15)
            {
            stemp = (short)(-32768);
            }
        else
            {
            bool flag = dirCode % 2 != 0;
            // dirCode 3 uses group (3/2)*3 = 3, which is bytes 67..69. With 0xA7 at 68 and 0x50 at
            // 69, the result is 0xA7 + (0x50 << 4) = 0x5A7 = 1447.
            int num2 = ((int)dirCode / 2) * 3;
            short stemp2;
            if (flag)
                {
                stemp2 = (short)(*((byte*)a + 64 + (num2 + 1)) + ((*((byte*)a + 64 + (num2 + 2)) & 240) << 4));
                }
            else
                {
                stemp2 = (short)(*((byte*)a + 64 + (num2 + 0)) + ((*((byte*)a + 64 + (num2 + 2)) & 15) << 8));
                }
            stemp = stemp2;
            }
            return stemp;
        }

    /// <summary>
    /// Writes dirCountValue into the table at byte 64 and is the inverse of euz. Bits above 11 are
    /// lost, so 5000 reads back as 5000 &amp; 4095 = 904. Codes outside 0..15 return false and
    /// write nothing.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool eva(DailySummary2Object* a, short dirCode, short dirCountValue)
        {
        bool b;
        if (dirCode < 0 || dirCode > 15)
            {
            b = false;
            }
        else
            {
            bool flag = dirCode % 2 != 0;
            byte num5 = (byte)(dirCountValue & 255);
            int num4 = ((int)dirCode / 2) * 3;
            byte num6;
            byte num7;
            if (flag)
                {
                *((byte*)a + 64 + (num4 + 1)) = num5;
                num6 = (byte)((dirCountValue & 3840) >> 4);
                num7 = 15;
                }
            else
                {
                *((byte*)a + 64 + num4) = num5;
                num6 = (byte)((dirCountValue & 3840) >> 8);
                num7 = 240;
                }
            *((byte*)a + 64 + (num4 + 2)) = (byte)(*((byte*)a + 64 + (num4 + 2)) & num7);
            *((byte*)a + 64 + (num4 + 2)) = (byte)(*((byte*)a + 64 + (num4 + 2)) | num6);
            b = true;
            }
        return b;
        }

    /// <summary>
    /// Returns the direction code with the largest count from euz. The comparison is strict, so
    /// ties keep the lower code: counts of 10 at codes 3 and 7 give 3. If every count is 0, the
    /// result is -32768.
    /// </summary>
    internal static unsafe short evb(DailySummary2Object* a, WeatherDataID wVar)
        {
        short num = 0;
        int dir = -32768;
        for (int num4 = 0; num4 <= 15; num4++)
            {
            short num3 = euz(a, unchecked((short)num4));
            if (num3 > num)
                {
                num = num3;
                dir = unchecked((int)((short)num4));
                }
            }
        return (short)dir;
        }

    /// <summary>
    /// Returns the raw short at offset 34 as a float, so the -32768 sentinel comes back as -32768.
    /// </summary>
    internal static unsafe float evd(DailySummary2Object* a, WeatherDataID wVar)
        {
        return (float)(*(short*)((byte*)a + 34));
        }

    /// <summary>
    /// Returns the short at offset 36 in tenths, e.g. 57 gives 5.7, and leaves the -32768 sentinel
    /// unscaled.
    /// </summary>
    internal static unsafe float evf(DailySummary2Object* a, WeatherDataID wVar)
        {
        float stemp;
        if (*(short*)((byte*)a + 36) == -32768)
            {
            stemp = (float)(-32768);
            }
        else
            {
            stemp = (float)(*(short*)((byte*)a + 36) / 10d);
            }
        return stemp;
        }


    /// <summary>
    /// Returns the short at offset 40 in thousandths, e.g. 1250 gives 1.25. Only when standardUnits
    /// is false and dbq is 1 is it also multiplied by 25.4, giving 31.75 for the same input. The
    /// -32768 sentinel is returned unscaled.
    /// </summary>
    internal static unsafe float evj(DailySummary2Object* a, WeatherDataID wVar, [MarshalAs(UnmanagedType.U1)] bool standardUnits)
        {
        float stemp;
        if (*(short*)((byte*)a + 40) == -32768)
            {
            stemp = (float)(-32768);
            }
        else if (standardUnits || dbq != 1)
            {
            stemp = (float)(*(short*)((byte*)a + 40) / 1000d);
            }
        else
            {
            // inches to millimetres
            stemp = (float)(*(short*)((byte*)a + 40) * 25.4 / 1000d);
            }
        return stemp;
        }

    /// <summary>
    /// Always returns -32768; the record is not read.
    /// </summary>
    internal static unsafe short evl(DailySummary2Object* a)
        {
        short result = (short)(-32768);
        return result;
        }

    /// <summary>
    /// Always returns false and writes nothing.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool evm(DailySummary2Object* a, short todaysWeatherValue)
        {
        bool result = false;
        return result;
        }

    /// <summary>
    /// Reads time slot tSel (0..8) from the table at byte 88, using the same layout as euz. After
    /// euq, every slot reads 2048. Any other tSel gives -32768.
    /// </summary>
    internal static unsafe short evn(DailySummary2Object* a, DailySummary2TimeValues tSel)
        {
        if ((int)tSel < 0 || (int)tSel > 8)
            {
            return (short)(-32768);
            }
        bool flag = (int)tSel % 2 != 0;
        short num = (short)(((int)tSel / 2) * 3);
        if (flag)
            {
            return (short)(*((byte*)a + 88 + (num + 1)) + ((*((byte*)a + 88 + (num + 2)) & 240) << 4));
            }
        return (short)(*((byte*)a + 88 + (num + 0)) + ((*((byte*)a + 88 + (num + 2)) & 15) << 8));
        }

    /// <summary>
    /// Writes a 12-bit time into slot tSel (0..8) at byte 88 and is the inverse of evn. The shared
    /// byte is masked before the OR so the neighbour's nibble survives. Any other tSel returns
    /// false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool evo(DailySummary2Object* a, DailySummary2TimeValues tSel, short timeVal)
        {
        bool result;
        if ((int)tSel < 0 || (int)tSel > 8)
            {
            result = false;
            }
        else
            {
            bool flag = (int)tSel % 2 != 0;
            byte num = (byte)(timeVal & 255);
            short num2 = (short)(((int)tSel / 2) * 3);
            byte value2;
            byte value3;
            if (flag)
                {
                *((byte*)a + 88 + (num2 + 1)) = num;
                value2 = 15;
                value3 = (byte)((timeVal & 3840) >> 4);
                }
            else
                {
                *((byte*)a + 88 + num2) = num;
                value2 = 240;
                value3 = (byte)((timeVal & 3840) >> 8);
                }
            *((byte*)a + 88 + (num2 + 2)) = (byte)(*((byte*)a + 88 + (num2 + 2)) & value2);
            *((byte*)a + 88 + (num2 + 2)) = (byte)(*((byte*)a + 88 + (num2 + 2)) | value3);
            result = true;
            }
        return result;
        }

    /// <summary>
    /// Resets a combined record. etq clears the first half at offset 0, and euq clears the second
    /// half at offset 116, so euq's tag and date writes land at 144 and 120. The sum doubles at
    /// 232..320 and the count shorts at 328..344 used by evu are zeroed. The doubles at 352, 360
    /// and 368 get the -32768.0 sentinel that evu tests. The edit flag at 376 is cleared and state
    /// byte 377 is set to 3, which blocks evu and evy.
    /// </summary>
    internal static unsafe void evq(DailySummaryObject* a)
        {
        etq((DailySummary1Object*)a);
        euq((DailySummary2Object*)((byte*)a + 116));
        *(double*)((byte*)a + 240) = 0.0;
        *(double*)((byte*)a + 232) = 0.0;
        *(double*)((byte*)a + 256) = 0.0;
        *(double*)((byte*)a + 248) = 0.0;
        *(double*)((byte*)a + 272) = 0.0;
        *(double*)((byte*)a + 264) = 0.0;
        *(double*)((byte*)a + 288) = 0.0;
        *(double*)((byte*)a + 280) = 0.0;
        *(double*)((byte*)a + 296) = 0.0;
        *(double*)((byte*)a + 304) = 0.0;
        *(double*)((byte*)a + 320) = 0.0;
        *(double*)((byte*)a + 312) = 0.0;
        *(short*)((byte*)a + 330) = 0;
        *(short*)((byte*)a + 328) = 0;
        *(short*)((byte*)a + 334) = 0;
        *(short*)((byte*)a + 332) = 0;
        *(short*)((byte*)a + 338) = 0;
        *(short*)((byte*)a + 336) = 0;
        *(short*)((byte*)a + 342) = 0;
        *(short*)((byte*)a + 340) = 0;
        *(short*)((byte*)a + 344) = 0;
        *(double*)((byte*)a + 360) = -32768.0;
        *(double*)((byte*)a + 352) = -32768.0;
        *(double*)((byte*)a + 368) = -32768.0;
        *((sbyte*)a + 376) = 0;
        *((sbyte*)a + 377) = 3;
        }

    /// <summary>
    /// Builds an empty record for aDate: reset it, mark it edited so evu will run, stamp both dates
    /// through evx, then set state 0. The state write must come last, because evq leaves the state
    /// at 3.
    /// </summary>
    internal static unsafe void evq(DailySummaryObject* a, DateTime* aDate)
        {
        evq(a);
        evw(a, true);
        evx(a, aDate);
        *((sbyte*)a + 377) = 0;
        }

    /// <summary>
    /// Loads a first half when its tag byte 28 is 2; any other tag returns false and changes
    /// nothing. Bytes 29..115 and the date at offset 4 are copied across. The state byte is then
    /// recomputed against the second half's date at 120.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool evr(DailySummaryObject* a, DailySummary1Object* dailySummary1)
        {
        bool result;
        if (*((byte*)dailySummary1 + 28) != 2)
            {
            result = false;
            }
        else
            {
            *((sbyte*)a + 28) = 2;
            int num2 = 0;
            // The 87 bytes cover offsets 29 through 115, stopping just before the second half at
            // 116.
            while (num2 < 87)
                {
                *((byte*)a + 29 + num2) = *((byte*)dailySummary1 + 29 + num2);
                num2++;
                }

            CopyDateTime((DateTime*)((byte*)a + 4), (DateTime*)((byte*)dailySummary1 + 4));
            // State 0 means IsSameDate accepts the two stored dates. A value of 2 marks a first half
            // whose date does not match.
            if (IsSameDate((DateTime*)((byte*)a + 4), (DateTime*)((byte*)a + 120)))
                {
                *((sbyte*)a + 377) = 0;
                }
            else
                {
                *((sbyte*)a + 377) = 2;
                }
            result = true;
            }
        return result;
        }


    /// <summary>
    /// Loads a second half when its tag byte 28 is 3, mirroring evr. The tag goes to 144, source
    /// bytes 29..115 land at 145..231, and the date goes to 120. The state becomes 0 when the two
    /// dates match and 1 when they differ, so states 1 and 2 tell which load found the mismatch.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool evs(DailySummaryObject* a, DailySummary2Object* dailySummary2)
        {
        bool result;
        if (*((byte*)dailySummary2 + 28) != 3)
            {
            result = false;
            }
        else
            {
            *((sbyte*)a + 144) = 3;
            int num2 = 0;
            while (num2 < 87)
                {
                *((byte*)a + 145 + num2) = *((byte*)dailySummary2 + 29 + num2);
                num2++;
                }

            CopyDateTime((DateTime*)((byte*)a + 120), (DateTime*)((byte*)dailySummary2 + 4));
            if (IsSameDate((DateTime*)((byte*)a + 4), (DateTime*)((byte*)a + 120)))
                {
                *((sbyte*)a + 377) = 0;
                }
            else
                {
                *((sbyte*)a + 377) = 1;
                }
            result = true;
            }
        return result;
        }


    /// <summary>
    /// Finalises the averages, but only when the state byte is 0 and the edit flag is set;
    /// otherwise it returns false and changes nothing. Each sum double is divided by its count
    /// short and written back, so afterwards the sum field holds the average and another call would
    /// divide again. A count of zero or less stores -32768 in the target short instead.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool evu(DailySummaryObject* a)
        {
        bool result;
        if (*((sbyte*)a + 377) != 0 || *((byte*)a + 376) == 0)
            {
            result = false;
            }
        else
            {
            // Example: a sum of 100.4 with count 4 leaves 25.1 at 232, and fbh converts that into
            // the short at 40.
            if (*(short*)((byte*)a + 328) > 0)
                {
                *(double*)((byte*)a + 232) = *(double*)((byte*)a + 232) / *(short*)((byte*)a + 328);
                *(short*)((byte*)a + 40) = fbh((float)(*(double*)((byte*)a + 232)), true);
                }
            else
                {
                *(short*)((byte*)a + 40) = -32768;
                }

            if (*(short*)((byte*)a + 330) > 0)
                {
                *(double*)((byte*)a + 240) = *(double*)((byte*)a + 240) / *(short*)((byte*)a + 330);
                *(short*)((byte*)a + 42) = fbh((float)(*(double*)((byte*)a + 240)), true);
                }
            else
                {
                *(short*)((byte*)a + 42) = -32768;
                }

            // This field is scaled by hand rather than through a converter: an average of 25.14
            // becomes (int)(251.4 + 0.5) = 251. The cast truncates toward zero, so -2.56 gives
            // -25, whereas the Math.Floor form used for 172 and 219 gives -26.
            double num2 = 0.5;
            if (*(short*)((byte*)a + 332) > 0)
                {
                *(double*)((byte*)a + 248) = *(double*)((byte*)a + 248) / *(short*)((byte*)a + 332);
                *(short*)((byte*)a + 64) = (short)(int)(*(double*)((byte*)a + 248) * 10.0 + num2);
                }
            else
                {
                *(short*)((byte*)a + 64) = -32768;
                }

            if (*(short*)((byte*)a + 334) > 0)
                {
                *(double*)((byte*)a + 256) = *(double*)((byte*)a + 256) / *(short*)((byte*)a + 334);
                *(short*)((byte*)a + 70) = fbd((float)(*(double*)((byte*)a + 256)), true);
                }
            else
                {
                *(short*)((byte*)a + 70) = -32768;
                }

            if (*(short*)((byte*)a + 336) > 0)
                {
                *(double*)((byte*)a + 264) = *(double*)((byte*)a + 264) / *(short*)((byte*)a + 336);
                *(short*)((byte*)a + 74) = fbv((float)(*(double*)((byte*)a + 264)), true);
                }
            else
                {
                *(short*)((byte*)a + 74) = -32768;
                }

            if (*(short*)((byte*)a + 338) > 0)
                {
                *(double*)((byte*)a + 272) = *(double*)((byte*)a + 272) / *(short*)((byte*)a + 338);
                *(short*)((byte*)a + 52) = fbh((float)(*(double*)((byte*)a + 272)), true);
                }
            else
                {
                *(short*)((byte*)a + 52) = -32768;
                }

            if (*(short*)((byte*)a + 340) > 0)
                {
                *(double*)((byte*)a + 280) = *(double*)((byte*)a + 280) / *(short*)((byte*)a + 340);
                *(short*)((byte*)a + 162) = fbh((float)(*(double*)((byte*)a + 280)), true);
                }
            else
                {
                *(short*)((byte*)a + 162) = -32768;
                }

            if (*(short*)((byte*)a + 342) > 0)
                {
                *(double*)((byte*)a + 288) = *(double*)((byte*)a + 288) / *(short*)((byte*)a + 342);
                *(short*)((byte*)a + 178) = fbh((float)(*(double*)((byte*)a + 288)), true);
                }
            else
                {
                *(short*)((byte*)a + 178) = -32768;
                }

            if (*(short*)((byte*)a + 344) > 0)
                {
                *(double*)((byte*)a + 296) = *(double*)((byte*)a + 296) / *(short*)((byte*)a + 344);
                *(short*)((byte*)a + 54) = fbh((float)(*(double*)((byte*)a + 296)), true);
                }
            else
                {
                *(short*)((byte*)a + 54) = -32768;
                }

            *(short*)((byte*)a + 172) = (short)(int)Math.Floor(*(double*)((byte*)a + 312) * 10.0 + 0.5);
            *(short*)((byte*)a + 219) = (short)(int)Math.Floor(*(double*)((byte*)a + 320) * 10.0 + 0.5);
            // Any of these shorts still holding 32767 is replaced by the -32768 sentinel.
            if (*(short*)((byte*)a + 68) == 32767)
                {
                *(short*)((byte*)a + 68) = -32768;
                }

            if (*(short*)((byte*)a + 46) == 32767)
                {
                *(short*)((byte*)a + 46) = -32768;
                }

            if (*(short*)((byte*)a + 50) == 32767)
                {
                *(short*)((byte*)a + 50) = -32768;
                }

            if (*(short*)((byte*)a + 62) == 32767)
                {
                *(short*)((byte*)a + 62) = -32768;
                }

            if (*(short*)((byte*)a + 36) == 32767)
                {
                *(short*)((byte*)a + 36) = -32768;
                }

            if (*(short*)((byte*)a + 58) == 32767)
                {
                *(short*)((byte*)a + 58) = -32768;
                }

            if (*(short*)((byte*)a + 34) == 32767)
                {
                *(short*)((byte*)a + 34) = -32768;
                }

            if (*(short*)((byte*)a + 44) == 32767)
                {
                *(short*)((byte*)a + 44) = -32768;
                }

            if (*(short*)((byte*)a + 50) == 32767)
                {
                *(short*)((byte*)a + 50) = -32768;
                }

            if (*(short*)((byte*)a + 54) == 32767)
                {
                *(short*)((byte*)a + 54) = -32768;
                }

            if (*(short*)((byte*)a + 60) == 32767)
                {
                *(short*)((byte*)a + 60) = -32768;
                }

            if (*(short*)((byte*)a + 66) == -32768)
                {
                *(short*)((byte*)a + 66) = -32768;
                }

            if (*(short*)((byte*)a + 44) == -32768)
                {
                *(short*)((byte*)a + 44) = -32768;
                }

            if (*(short*)((byte*)a + 48) == -32768)
                {
                *(short*)((byte*)a + 48) = -32768;
                }

            if (*(short*)((byte*)a + 60) == -32768)
                {
                *(short*)((byte*)a + 60) = -32768;
                }

            if (*(short*)((byte*)a + 36) == -32768)
                {
                *(short*)((byte*)a + 36) = -32768;
                }

            if (*(short*)((byte*)a + 56) == -32768)
                {
                *(short*)((byte*)a + 56) = -32768;
                }

            if (*(short*)((byte*)a + 32) == -32768)
                {
                *(short*)((byte*)a + 32) = -32768;
                }

            if (*(short*)((byte*)a + 42) == -32768)
                {
                *(short*)((byte*)a + 42) = -32768;
                }

            if (*(short*)((byte*)a + 48) == -32768)
                {
                *(short*)((byte*)a + 48) = -32768;
                }

            if (*(short*)((byte*)a + 52) == -32768)
                {
                *(short*)((byte*)a + 52) = -32768;
                }

            if (*(short*)((byte*)a + 58) == -32768)
                {
                *(short*)((byte*)a + 58) = -32768;
                }

            if (*(short*)((byte*)a + 34) == -32768)
                {
                *(short*)((byte*)a + 34) = -32768;
                }

            if (*(short*)((byte*)a + 72) == -32768)
                {
                *(short*)((byte*)a + 72) = -32768;
                }

            if (*(short*)((byte*)a + 78) == -32768)
                {
                *(short*)((byte*)a + 78) = -32768;
                }

            // Bytes 80 and 81 that still hold 255 are reset to 0.
            if (*((byte*)a + 80) == 255)
                {
                *((sbyte*)a + 80) = 0;
                }

            if (*((byte*)a + 81) == 255)
                {
                *((sbyte*)a + 81) = 0;
                }

            if (*(short*)((byte*)a + 84) == -32768)
                {
                *(short*)((byte*)a + 84) = -32768;
                }

            *(short*)((byte*)a + 82) = (short)(int)(*(double*)((byte*)a + 304) * 1000.0 + 0.5);
            // The doubles at 352, 368 and 360 are converted to tenths only when they no longer
            // hold the -32768.0 sentinel set by evq; otherwise the shorts at 152, 86 and 76 keep
            // their old values. Just above, the double at 304 becomes thousandths, so 0.25 gives
            // 250.
            if (*(double*)((byte*)a + 352) != -32768.0)
                {
                *(short*)((byte*)a + 152) = (short)(int)Math.Floor(*(double*)((byte*)a + 352) * 10.0 + 0.5);
                }

            if (*(double*)((byte*)a + 368) != -32768.0)
                {
                *(short*)((byte*)a + 86) = (short)(int)Math.Floor(*(double*)((byte*)a + 368) * 10.0 + 0.5);
                }

            if (*(double*)((byte*)a + 360) != -32768.0)
                {
                *(short*)((byte*)a + 76) = (short)(int)Math.Floor(*(double*)((byte*)a + 360) * 10.0 + 0.5);
                }

            result = true;
            }
        return result;
        }


    /// <summary>
    /// Reports the edit flag at byte 376, which evw sets and evu requires.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool evv(DailySummaryObject* a)
        {
        bool result = *((byte*)a + 376) != 0;
        return result;
        }

    /// <summary>
    /// Stores editStatus into the edit flag at 376 and always returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool evw(DailySummaryObject* a, [MarshalAs(UnmanagedType.U1)] bool editStatus)
        {
        *(bool*)((byte*)a + 376) = editStatus;
        bool result = true;
        return result;
        }

    /// <summary>
    /// Copies DT into both the first-half date at 4 and the second-half date at 120. It then sets
    /// the leading short of each to -1, the same value euq writes there. Always returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool evx(DailySummaryObject* a, DateTime* DT)
        {
        CopyDateTime((DateTime*)((byte*)a + 4), DT);
        *(short*)((byte*)a + 4) = -1;
        CopyDateTime((DateTime*)((byte*)a + 120), DT);
        *(short*)((byte*)a + 120) = -1;
        bool result = true;
        return result;
        }


    /// <summary>
    /// Even when the state and the stored dates agree, the answer still depends on whether the
    /// first-half date matches aDate.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool evy(DailySummaryObject* a, DateTime* aDate)
        {
        bool result;
        // Returns false while the state byte is not 0 or while IsDifferentDate holds for the two stored dates.
        if (*((sbyte*)a + 377) != 0 || IsDifferentDate((DateTime*)((byte*)a + 4), (DateTime*)((byte*)a + 120)))
            {
            result = false;
            }
        else
            {

            result = IsSameDate((DateTime*)((byte*)a + 4), aDate);
            }
        return result;
        }

    internal static void ewg()
        {
        }

    /// <summary>
    /// Always returns 0 without reading the object.
    /// </summary>
    internal static unsafe int ewp(SunriseSunset* a)
        {
        int suntype = 0;
        return suntype;
        }

    /// <summary>
    /// Turns fTime into a date and time in dtTime. The leading short, set through SetTimeOfDay, is
    /// wrapped into 0..1439 by moving one day back or forward, e.g. -30 becomes 1410 on the
    /// previous day. Only one day is moved, so values more than a day out stay out of range. Byte
    /// 70 then picks the adjustment: when it is zero, faj applies the offset at 56 with the flag at
    /// 68. SplitMinutesOfDay always runs last.
    /// </summary>
    internal static unsafe void ewq(SunriseSunset* a, DateTime* dtTime, float fTime)
        {
        SetTimeOfDay(dtTime, fTime);
        if (*(short*)dtTime < 0)
            {
            PreviousDay(dtTime);
            *(short*)dtTime = (short)(*(short*)dtTime + 1440);
            }
        else if (*(short*)dtTime >= 1440)
            {
            NextDay(dtTime);
            *(short*)dtTime = (short)(*(short*)dtTime - 1440);
            }
        if (*((byte*)a + 70) == 0)
            faj((DaylightSavingsCalc*)((byte*)a + 76), dtTime, *(float*)((byte*)a + 56), *((byte*)a + 68) != 0);
        else
            {
            // The offset times 60 is truncated toward zero: -5.5 gives -330 minutes and 5.99 gives
            // 359. When byte 69 is set, another 60 minutes are added.
            AddMinutes(dtTime, (short)(int)(*(float*)((byte*)a + 56) * 60.0));
            if (*((byte*)a + 69) != 0)
                {
                AddMinutes(dtTime, 60);
                }
            }
        SplitMinutesOfDay(dtTime);
        }

    /*
 * Compute the equation of time (in minutes).
 * Returns the value in the solar struct.
 */
    internal static unsafe void eqn_of_time(SolarValuesTag *sV)
    {
        // The field at 40 is recomputed from the field at 0 on every call, and the fields at 8 and
        // 16 must already be set. r combines the sine of twice field 8, the sine of field 16, and
        // a cross term with a cosine. The result goes to offset 64, and no other field changes.
        double a, r, arg;

        *(double*)((byte*)sV + 40) = 0.01670863400 - 0.000000001150900 * *(double*)sV;

        arg = 2.0 * *(double*)((byte*)sV + 40);
        a = 2.0 * *(double*)((byte*)sV + 8);

        r = 0.043034531 * sin(a) - arg * sin(*(double*)((byte*)sV + 16)) + 2.0 * arg * 0.043034531 * sin(*(double*)((byte*)sV + 16)) * cos(a);

        *(double*)((byte*)sV + 64) = 229.1831180523293 * r; /* Equation of time in minutes */
        }

    internal static void ewy()
        {
        }

    /// <summary>
    /// Dialog procedure. On WM_INITDIALOG it runs exd and closes with result 2 if exd returns -1;
    /// otherwise it centres the window. On WM_COMMAND, id 1 runs exe and stays open if exe returns
    /// -1. Id 2 closes with 2, and id 9 opens help. Handled cases return 1, and every other message
    /// or id goes to ehg.
    /// </summary>
    internal static unsafe int exh(DaylightHours* a, HWND__* hWnd, uint message, uint wParam, int lParam)
        {
        switch (message)
            {
            case 272: // WM_INITDIALOG
                {
                int num = exd(a);
                if (num == -1)
                    {
                    EndDialog(hWnd, 2);
                    return 1;
                    }

                CenterWindow(hWnd);
                return 1;
                }
            case 273: // WM_COMMAND
                {
                switch (wParam)
                    {
                    case 1:
                        {
                        if (exe(a) == -1)
                            {
                            return 1;
                            }

                        // The busy cursor covers only exf; the arrow is restored before exg runs
                        // and the dialog closes with 1.
                        SetCursor(hHour);
                        exf(a);
                        SetCursor(hArrow);
                        exg(a);
                        EndDialog(hWnd, 1);
                        return 1;
                        }
                    case 2:
                        EndDialog(hWnd, 2);
                        return 1;
                    case 9:
                        {
                        ShowHelp(hWnd, 15u, 50u);
                        return 1;
                        }
                    }
                break;
                }
            }
        return ehg((MyDialogBox*)a, hWnd, message, wParam, lParam);
        }
    /// <summary>
    /// Returns the handle kept in crs, which DestroyTipWindow sets back to null.
    /// </summary>
    internal static unsafe HWND__* GetTipWindow()
        {
        return (HWND__*)crs;
        }

    /// <summary>
    /// Destroys the tip window and deletes the object in crq, nulling each one so a repeated call
    /// skips them. autoStuffOk is set true even when neither existed.
    /// </summary>
    internal static unsafe void DestroyTipWindow()
        {
        if (crs != null)
            {
            DestroyWindow((HWND__*)crs);
            crs = null;
            }

        if (crq != null)
            {
            DeleteObject((void*)crq);
            crq = null;
            }

        autoStuffOk = true;
        }


    /// <summary>
    /// Computes the power in double through Math.Pow and narrows the result to float; e.g. 2 and
    /// 0.5 give about 1.4142135.
    /// </summary>
    internal static float pow(float __unnamed000, float __unnamed001)
        {
        return unchecked((float)Math.Pow((double)__unnamed000, (double)__unnamed001));
        }

    /// <summary>
    /// Integer exponents go through exw's repeated squaring instead of Math.Pow.
    /// </summary>
    internal static float pow(float _X , int _Y)
        {
        float result = exw(_X, _Y);
        return result;
        }

    internal static unsafe void exk()
        {}

    internal static unsafe std.lk* exm(std.lk* a)
        {
        return a;
        }

    internal static unsafe std.ll* exn(std.ll* a, std.ll* r)
        {
        std.ll* result = r;
        return result;
        }

    /// <summary>
    /// Allocates room for _Count floats at 4 bytes each. Counts above 1073741823 are refused
    /// because 1073741824 * 4 wraps to 0 in 32-bit arithmetic; pv then stays null and flz is
    /// called. A zero count returns null without calling flz.
    /// </summary>
    internal static unsafe float* exo(std.ll* a, uint _Count)
        {
        void* pv = null;
        if (_Count != 0)
            {
            if (1073741823 >= _Count)
                {
                pv = @new(_Count * 4u);
                }
            if (pv == null)
                {
                flz();
                }
            }
        return (float*)pv;
        }

    internal static unsafe void exq(std.ll* a, float* _Ptr, uint _Count)
        {
        delete((void*)_Ptr);
        }

    internal static unsafe void exr(std.lm* a, float** _Ptr, uint _Count)
        {
        delete((void*)_Ptr);
        }

    internal static unsafe std.ll* exs(std.ll* a)
        {
        return a;
        }

    /// <summary>
    /// Works like exo but for an array of float pointers, sizing each pointer at 4 bytes with the
    /// same 1073741823 limit.
    /// </summary>
    internal static unsafe float** exu(std.lm* a, uint _Count)
        {
        void* operand = null;
        if (_Count != 0)
            {
            if (1073741823 >= _Count)
                {
                operand = @new(_Count * 4u);
                }
            if (operand == null)
                {
                flz();
                }
            }
        return (float**)operand;
        }

    /// <summary>
    /// Reports 1073741823, the largest count that exo and exu accept.
    /// </summary>
    internal static unsafe uint exv(std.ll* ptr)
        {
        uint result = 1073741823u;
        return result;
        }

    /// <summary>
    /// Computes _X to the integer power _Y by binary exponentiation. Each set bit of the exponent's
    /// magnitude multiplies the current squared base into the result, and a negative exponent
    /// returns the reciprocal. Example with 2 and -3: the bits of 3 give 2 and then 2*4 = 8, so
    /// 0.125 is returned. Exponent 0 returns 1.
    /// </summary>
    internal static float exw(float _X, int _Y)
        {
      
        uint indx;
        if (_Y >= 0)
            {
            indx = unchecked((uint)_Y);
            }
        else
            {
            // For int.MinValue the unchecked negation stays negative, but the uint cast still
            // yields 2147483648, the correct magnitude.
            indx = unchecked((uint)(-_Y));
            }

        float num2 = unchecked(1f);
        while (true)
            {
            if ((indx & 1) != 0)
                {
                num2 = unchecked((float)(num2 * _X));
                }

            indx = unchecked(indx >> 1);
            if (indx != 0)
                {
                _X = unchecked((float)(_X * _X));
                continue;
                }

            return (float)((_Y >= 0) ? ((double)num2) : (1d / num2));
            }
        }

    /// <summary>
    /// Widens the int base to double and defers to the double pow overload.
    /// </summary>
    internal static double exx(int _Left, double _Right)
        {
        double result = pow((double)_Left, _Right);
        return result;
        }

    internal static unsafe float* exy(float* _Arg)
    {
        float* result = _Arg;
        return result;
    }

    
    
    internal static unsafe float* exz(float* _Arg)
        {
        float* result = _Arg;
        return result;
        }

    internal static unsafe void eyb(std.ll* a, float* _Ptr)
        {}

    /// <summary>
    /// Copies the float at _Val into the slot at _Ptr when _Ptr is non-null; a null _Ptr is left
    /// alone.
    /// </summary>
    internal static unsafe void eyc(std.ll* a, float* _Ptr, float* _Val)
        {
        float* dest = _Ptr;
        float* result;
        if (dest != null)
            {
            *dest = *_Val;
            result = dest;
            }
        else
            {
            result = null;
            }
        }

    internal static unsafe std.lm* eyd(std.lm* a, std.ll* _Right)
        {
        return a;
        }

    internal static unsafe void eye(std.ll* a, float** _Ptr)
        {}

    /// <summary>
    /// Moves the pointers in [_First, _Last) to _Dest with memmove, which handles overlapping
    /// ranges, and returns the address just past the copied block. The byte distance is shifted
    /// right by 2 to count 4-byte entries: three pointers span 12 bytes, so 3 entries move and
    /// _Dest plus 12 bytes is returned.
    /// </summary>
    internal static unsafe float** eyf(float** _First, float** _Last, float** _Dest, std.lm* _Al)
        {
        float** rsult = _Dest;
        uint origLength = unchecked((uint)(int)(((byte*)_Last - (byte*)_First) >> 2));
        _Dest = (float**)((byte*)memmove((void*)rsult, (void*)_First, origLength * 4u) + origLength * 4u);
        float** result = _Dest;
        return result;
        }

    /// <summary>
    /// Sets _Count consecutive 4-byte pointer slots starting at _First to null; a zero count writes
    /// nothing.
    /// </summary>
    internal static unsafe void eyg(float** _First, uint _Count, std.lm* _Al)
        {
        float** dest = _First;
        float* src = (float*)null;
        uint origLength = _Count;
        while (0u < origLength)
            {
            *dest = src;
            origLength--;
            dest = (float**)((byte*)dest + 4);
            }

        }

    internal static unsafe void eyh(float** _First, float** _Last, std.lm* _Al)
        {
        }

    internal static unsafe float* eyi(float* _Arg)
        {
        float* result = _Arg;
        return result;
        }

 
    internal static void eyl()
        {}

    /// <summary>
    /// Takes the length from strlen, or 0 without calling it when the first character is 0, and
    /// forwards to the four-argument eyn with that length.
    /// </summary>
    internal static unsafe uint eyn(std.bf* a, sbyte* _Ptr, uint _Off)
        {
        uint result;
        if (*_Ptr == 0)
            result = 0U;
        else
            result = strlen(_Ptr);
        return eyn(a, _Ptr, _Off, result);
        }

    }
