internal partial class Module1 {
    /// <summary>
    /// Frees this list's element chain, found through the pointer at offset 8. It then recursively
    /// destroys every list linked through the pointer at offset 24, so one call on the first list
    /// tears down the whole chain, with recursion as deep as the chain is long. The list passed in
    /// is not deleted here; the caller does that, as DestroyDataLists does.
    /// </summary>
    internal static unsafe void DestroyDataList(DataList* list) {
        // Pointers here are stored and read as 32-bit ints, so every offset in these structures
        // assumes 4-byte pointers.
        DataListElement* elements = (DataListElement*)(*(int*)((nint)list + 8));
        if (elements != null) {
            DataListElement_Destruct(elements);
            delete((void*)elements);
        }
        // The next list is destroyed before it is deleted, so its own elements and successors are
        // released first.
        DataList* next = (DataList*)(*(int*)((nint)list + 24));
        if (next != null) {
            DestroyDataList(next);
            delete((void*)next);
        }
    }

    /// <summary>
    /// Empties the list for reuse. Its elements are destructed and deleted, and the fields at 8,
    /// 12, 16 and 20 are zeroed; 20 is the count read by GetDataListCount. The DataSets pointer at
    /// 28 is replaced, while the name buffer at offset 0 and the next-list link at 24 are kept.
    /// </summary>
    internal static unsafe void ResetDataList(DataList* list, DataSets* dataSets) {
        DataListElement* elements = (DataListElement*)(*(int*)((nint)list + 8));
        if (elements != null) {
            DataListElement_Destruct(elements);
            delete((void*)elements);
        }
        *(int*)((nint)list + 12) = 0;
        *(int*)((nint)list + 8) = 0;
        *(int*)((nint)list + 16) = 0;
        *(int*)((nint)list + 20) = 0;
        *(int*)((nint)list + 28) = (int)dataSets;
    }

    /// <summary>
    /// Walks the element chain from offset 8, taking the first word of each element as the next
    /// pointer until it is null, and writes activeValue into the flag at offset 20 of every
    /// element. An empty list changes nothing.
    /// </summary>
    internal static unsafe void SetDataListActive(DataList* list, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool activeValue) {
        DataListElement* element = (DataListElement*)(*(int*)((nint)list + 8));
        while (element != null) {
            *(bool*)((nint)element + 20) = activeValue;
            element = (DataListElement*)(*(int*)element);
        }
    }

    /// <summary>
    /// Returns null when index is at or past the count at offset 20; otherwise dqd locates the
    /// element and its variable is returned.
    /// </summary>
    internal static unsafe DataVariable* GetDataListVariable(DataList* list, int index) {
        if (index >= *(int*)((nint)list + 20)) {
            return null;
        }
        DataListElement* element = dqd(list, index);
        return DataListElement_GetVariable(element);
    }

    /// <summary>
    /// Copies s into the list's own name buffer, whose pointer is at offset 0 and capacity at 4.
    /// The buffer is replaced only when the new length plus terminator exceeds the capacity: a
    /// capacity of 10 holds names of up to 9 characters. A longer name passes the old buffer to flw
    /// and takes size bytes from fmn. A shorter name reuses the buffer, so the capacity never
    /// shrinks. Always returns true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SetDataListName(DataList* list, sbyte* s) {
        // size counts the terminating zero, because strcpy writes it too.
        int size = (int)strlen(s) + 1;
        if (*(int*)list != 0) {
            if (size > *(int*)((nint)list + 4)) {
                flw((void*)(*(int*)list));
                sbyte* buffer = (sbyte*)fmn((uint)size);
                *(int*)list = (int)buffer;
                *(int*)((nint)list + 4) = size;
            }
        } else {
            sbyte* buffer = (sbyte*)fmn((uint)size);
            *(int*)list = (int)buffer;
            *(int*)((nint)list + 4) = size;
        }
        strcpy((sbyte*)(*(int*)list), s);
        return true;
    }

    /// <summary>
    /// With a caller buffer, copies the name into it and returns that buffer, which must hold the
    /// whole name and its terminator. With null, returns the list's internal buffer itself, which
    /// stays owned by the list and is replaced when a later SetDataListName grows it.
    /// </summary>
    internal static unsafe sbyte* GetDataListName(DataList* list, sbyte* s) {
        if (s != null) {
            strcpy(s, (sbyte*)(*(int*)list));
            return s;
        }
        return (sbyte*)(*(int*)list);
    }

    /// <summary>
    /// Sets up an empty collection: the first-list pointer at 0 and the fields at 4, 8 and 12 are
    /// zeroed, and dataSets is stored at 16.
    /// </summary>
    internal static unsafe DataLists* ConstructDataLists(DataLists* lists, DataSets* dataSets) {
        *(int*)((nint)lists + 4) = 0;
        *(int*)lists = 0;
        *(int*)((nint)lists + 8) = 0;
        *(int*)((nint)lists + 12) = 0;
        *(int*)((nint)lists + 16) = (int)dataSets;
        return lists;
    }

    /// <summary>
    /// Destroys every list reachable from the first-list pointer at offset 0, then deletes the
    /// first list. Unlike ResetDataLists, it leaves the collection's own fields as they were.
    /// </summary>
    internal static unsafe void DestroyDataLists(DataLists* lists) {
        DataList* first = (DataList*)(*(int*)lists);
        if (first != null) {
            DestroyDataList(first);
            delete((void*)first);
        }
    }

    /// <summary>
    /// Performs the teardown of DestroyDataLists, then the setup of ConstructDataLists, so the
    /// collection can be refilled against pDSs.
    /// </summary>
    internal static unsafe void ResetDataLists(DataLists* lists, DataSets* pDSs) {
        DataList* first = (DataList*)(*(int*)lists);
        if (first != null) {
            DestroyDataList(first);
            delete((void*)first);
        }
        *(int*)((nint)lists + 4) = 0;
        *(int*)lists = 0;
        *(int*)((nint)lists + 8) = 0;
        *(int*)((nint)lists + 12) = 0;
        *(int*)((nint)lists + 16) = (int)pDSs;
    }

    /// <summary>
    /// Zeroes every field, including the valid flag at offset 22. While that flag is 0, NextDay,
    /// PreviousDay, AddDays and SubtractDays leave the value alone, and every comparison returns
    /// false.
    /// </summary>
    internal static unsafe DateTime* ConstructDateTime(DateTime* dateTime) {
        *(int*)((nint)dateTime + 4) = 0;
        *(short*)dateTime = 0;
        *(short*)((nint)dateTime + 8) = 0;
        *(short*)((nint)dateTime + 10) = 0;
        *(short*)((nint)dateTime + 12) = 0;
        *(short*)((nint)dateTime + 14) = 0;
        *(short*)((nint)dateTime + 16) = 0;
        *(short*)((nint)dateTime + 18) = 0;
        *(short*)((nint)dateTime + 20) = 0;
        *(sbyte*)((nint)dateTime + 22) = 0;
        return dateTime;
    }

    /// <summary>
    /// Copy construction is done entirely by CopyDateTime.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal static unsafe DateTime* ConstructDateTime(DateTime* dateTime, DateTime* source) {
        CopyDateTime(dateTime, source);
        return dateTime;
    }

    /// <summary>
    /// Sets month (16), day (18) and year (20), sets minutes-of-day at offset 0 to midnight, and
    /// marks the date valid. The hour, minute and second fields at 8, 10 and 12 and the int at 4
    /// are not written.
    /// </summary>
    internal static unsafe DateTime* ConstructDateTime(DateTime* dateTime, short _month, short _day, short _year) {
        *(short*)((nint)dateTime + 16) = _month;
        *(short*)((nint)dateTime + 18) = _day;
        *(short*)((nint)dateTime + 20) = _year;
        *(short*)dateTime = 0;
        *(sbyte*)((nint)dateTime + 22) = 1;
        return dateTime;
    }

    /// <summary>
    /// Works like the month/day/year constructor but leaves minutes-of-day untouched, so the time
    /// of day is kept. Always returns 0.
    /// </summary>
    internal static unsafe int SetDate(DateTime* dateTime, short _month, short _day, short _year) {
        *(short*)((nint)dateTime + 16) = _month;
        *(short*)((nint)dateTime + 18) = _day;
        *(short*)((nint)dateTime + 20) = _year;
        *(sbyte*)((nint)dateTime + 22) = 1;
        return 0;
    }

    /// <summary>
    /// Unpacks the year from the bits above 16, the month from bits 8 to 15 and the day from bits 0
    /// to 7. For 328201: 328201 &amp; 255 gives day 9; shifted right by 8 that is 1282, where &amp;
    /// 255 gives month 2 and &gt;&gt; 8 gives year 5. Zero or negative input clears the date and
    /// marks it invalid.
    /// </summary>
    internal static unsafe int SetDate(DateTime* dateTime, int packedDate) {
        if (packedDate > 0) {
            *(short*)((nint)dateTime + 18) = (short)(packedDate & 255);
            packedDate = packedDate >> 8;
            *(short*)((nint)dateTime + 16) = (short)(packedDate & 255);
            packedDate = packedDate >> 8;
            *(short*)((nint)dateTime + 20) = (short)packedDate;
            *(sbyte*)((nint)dateTime + 22) = 1;
        } else {
            *(short*)((nint)dateTime + 18) = 0;
            *(short*)((nint)dateTime + 16) = 0;
            *(short*)((nint)dateTime + 20) = 0;
            *(sbyte*)((nint)dateTime + 22) = 0;
        }
        return 0;
    }

    /// <summary>
    /// Inverse of SetDate(int): year &lt;&lt; 16, plus month &lt;&lt; 8, plus day. Year 5, month 2,
    /// day 9 gives 327680 + 512 + 9 = 328201. Month and day must stay below 256 so the fields do
    /// not overlap. The valid flag is not consulted.
    /// </summary>
    internal static unsafe int GetPackedDate(DateTime* dateTime) {
        int packedDate = *(short*)((nint)dateTime + 20);
        packedDate = (packedDate << 8) + *(short*)((nint)dateTime + 16);
        packedDate = (packedDate << 8) + *(short*)((nint)dateTime + 18);
        return packedDate;
    }

    /// <summary>
    /// Splits fractional hours into whole hours and rounded minutes. For 7.75 that is hours 7 and
    /// minutes (0.75 × 60 + 0.5) truncated to 45. Seconds are zeroed, and minutes-of-day at offset
    /// 0 becomes 7 × 60 + 45 = 465. The date fields are not touched. Always returns 0.
    /// </summary>
    internal static unsafe int SetTimeOfDay(DateTime* dateTime, float hours) {
        *(short*)((nint)dateTime + 8) = (short)(int)(double)hours;
        *(short*)((nint)dateTime + 10) = (short)(int)(((double)hours - (double)*(short*)((nint)dateTime + 8)) * 60d + 0.5);
        *(short*)((nint)dateTime + 12) = 0;
        *(short*)dateTime = (short)(*(short*)((nint)dateTime + 8) * 60 + *(short*)((nint)dateTime + 10));
        return 0;
    }

    /// <summary>
    /// Moves minutes-of-day at offset 0 backwards, adding 1440 and stepping back one day each time
    /// it goes negative. For example, 10 minus 30 gives -20, which becomes 1420 on the previous
    /// day. Zero or negative amounts are handed to AddMinutes negated, so zero changes nothing.
    /// Only offset 0 changes among the time fields; SplitMinutesOfDay refreshes hours and minutes.
    /// </summary>
    internal static unsafe void SubtractMinutes(DateTime* dateTime, short minutes) {
        if (minutes <= 0) {
            AddMinutes(dateTime, (short)(-minutes));
        } else {
            *(short*)dateTime = (short)(*(short*)dateTime - minutes);
            // If the date is not valid, PreviousDay returns without change, so the minutes still
            // wrap but the date stays as it is.
            while (*(short*)dateTime < 0) {
                *(short*)dateTime = (short)(*(short*)dateTime + 1440);
                PreviousDay(dateTime);
            }
        }
    }

    /// <summary>
    /// Mirror of SubtractMinutes: 1430 plus 20 gives 1450, which wraps to 10 and advances one day.
    /// Negative amounts go to SubtractMinutes as positive ones, so the two never call each other
    /// back.
    /// </summary>
    internal static unsafe void AddMinutes(DateTime* dateTime, short minutes) {
        if (minutes < 0) {
            SubtractMinutes(dateTime, (short)(-minutes));
        } else {
            *(short*)dateTime = (short)(*(short*)dateTime + minutes);
            while (*(short*)dateTime >= 1440) {
                *(short*)dateTime = (short)(*(short*)dateTime - 1440);
                NextDay(dateTime);
            }
        }
    }

    /// <summary>
    /// Months outside 1 to 12 fall to the default and count as 31 days.
    /// </summary>
    internal static unsafe int GetDaysInMonth(DateTime* dateTime) {
        switch (*(short*)((nint)dateTime + 16)) {
        case 1:
        case 3:
        case 5:
        case 7:
        case 8:
        case 10:
        case 12:
            return 31;
        case 2:
            return IsLeapYear(dateTime) == 1 ? 29 : 28;
        case 4:
        case 6:
        case 9:
        case 11:
            return 30;
        default:
            return 31;
        }
    }

    /// <summary>
    /// Only month and year change; the day field is carried over as it is.
    /// </summary>
    internal static unsafe void NextMonth(DateTime* dateTime) {
        short* month = (short*)((nint)dateTime + 16);
        if (*month == 12) {
            *month = 1;
            NextYear(dateTime);
        } else {
            (*month)++;
        }
    }

    /// <summary>
    /// From month 1 it wraps to 12 and steps the year back.
    /// </summary>
    internal static unsafe void PreviousMonth(DateTime* dateTime) {
        short* month = (short*)((nint)dateTime + 16);
        if (*month == 1) {
            *month = 12;
            PreviousYear(dateTime);
        } else {
            (*month)--;
        }
    }

    internal static unsafe void NextYear(DateTime* dateTime) {
        *(short*)((nint)dateTime + 20) = (short)(*(short*)((nint)dateTime + 20) + 1);
    }

    internal static unsafe void PreviousYear(DateTime* dateTime) {
        *(short*)((nint)dateTime + 20) = (short)(*(short*)((nint)dateTime + 20) - 1);
    }

    /// <summary>
    /// Derives hours (8) and minutes (10) from minutes-of-day (0); 465 gives 7 and 45. It is needed
    /// after AddMinutes or SubtractMinutes, because those update only offset 0.
    /// </summary>
    internal static unsafe void SplitMinutesOfDay(DateTime* dateTime) {
        *(short*)((nint)dateTime + 8) = (short)(*(short*)dateTime / 60);
        *(short*)((nint)dateTime + 10) = (short)(*(short*)dateTime % 60);
    }

    /// <summary>
    /// Reverse of SplitMinutesOfDay. Run it after editing hours or minutes so the comparisons,
    /// which read offset 0, see the change.
    /// </summary>
    internal static unsafe void CombineHoursAndMinutes(DateTime* dateTime) {
        *(short*)dateTime = (short)(*(short*)((nint)dateTime + 8) * 60 + *(short*)((nint)dateTime + 10));
    }

    /// <summary>
    /// Gregorian rule, returned as 1 or 0. Year 104 is a leap year; 100 is not, being divisible by
    /// 100 but not 400; 400 is.
    /// </summary>
    internal static unsafe int IsLeapYear(DateTime* dateTime) {
        short year = *(short*)((nint)dateTime + 20);
        if (year % 4 != 0) {
            return 0;
        }
        if (year % 100 != 0) {
            return 1;
        }
        return year % 400 == 0 ? 1 : 0;
    }

    /// <summary>
    /// Built from the hour, minute and second fields, not from minutes-of-day, so it lags after
    /// AddMinutes until SplitMinutesOfDay runs. For 7:45:30 it gives 25200 + 2700 + 30 = 27930.
    /// </summary>
    internal static unsafe int GetSecondsOfDay(DateTime* dateTime) {
        return *(short*)((nint)dateTime + 8) * 60 * 60 + *(short*)((nint)dateTime + 10) * 60 + *(short*)((nint)dateTime + 12);
    }

    /// <summary>
    /// Steps one day at a time through NextDay, which handles month and year rollover. An invalid
    /// date, or a days value of zero or below, leaves the value unchanged.
    /// </summary>
    internal static unsafe void AddDays(DateTime* dateTime, short days) {
        if (*(byte*)((nint)dateTime + 22) != 0) {
            for (int i = 0; i < days; i++) {
                NextDay(dateTime);
            }
        }
    }

    /// <summary>
    /// Same as AddDays but moves backwards through PreviousDay.
    /// </summary>
    internal static unsafe void SubtractDays(DateTime* dateTime, short days) {
        if (*(byte*)((nint)dateTime + 22) != 0) {
            for (int i = 0; i < days; i++) {
                PreviousDay(dateTime);
            }
        }
    }

    /// <summary>
    /// Compares year, then month, then day, and only when the dates are equal the minutes-of-day at
    /// offset 0. It returns false if either value is not marked valid, so IsEarlier and IsLater can
    /// both be false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsEarlier(DateTime* dateTime, DateTime* other) {
        if (*(byte*)((nint)dateTime + 22) == 0 || *(byte*)((nint)other + 22) == 0) {
            return false;
        }
        if (*(short*)((nint)dateTime + 20) != *(short*)((nint)other + 20)) {
            return *(short*)((nint)dateTime + 20) < *(short*)((nint)other + 20);
        }
        if (*(short*)((nint)dateTime + 16) != *(short*)((nint)other + 16)) {
            return *(short*)((nint)dateTime + 16) < *(short*)((nint)other + 16);
        }
        if (*(short*)((nint)dateTime + 18) != *(short*)((nint)other + 18)) {
            return *(short*)((nint)dateTime + 18) < *(short*)((nint)other + 18);
        }
        return *(short*)dateTime < *(short*)other;
    }

    /// <summary>
    /// Same ordering as IsEarlier; only an equal minutes-of-day gives a different answer, which is
    /// true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsEarlierOrSame(DateTime* dateTime, DateTime* other) {
        if (*(byte*)((nint)dateTime + 22) == 0 || *(byte*)((nint)other + 22) == 0) {
            return false;
        }
        if (*(short*)((nint)dateTime + 20) != *(short*)((nint)other + 20)) {
            return *(short*)((nint)dateTime + 20) < *(short*)((nint)other + 20);
        }
        if (*(short*)((nint)dateTime + 16) != *(short*)((nint)other + 16)) {
            return *(short*)((nint)dateTime + 16) < *(short*)((nint)other + 16);
        }
        if (*(short*)((nint)dateTime + 18) != *(short*)((nint)other + 18)) {
            return *(short*)((nint)dateTime + 18) < *(short*)((nint)other + 18);
        }
        return *(short*)dateTime <= *(short*)other;
    }

    /// <summary>
    /// Mirror of IsEarlier with each comparison reversed, including the false result when either
    /// date is invalid.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsLater(DateTime* dateTime, DateTime* other) {
        if (*(byte*)((nint)dateTime + 22) == 0 || *(byte*)((nint)other + 22) == 0) {
            return false;
        }
        if (*(short*)((nint)dateTime + 20) != *(short*)((nint)other + 20)) {
            return *(short*)((nint)dateTime + 20) > *(short*)((nint)other + 20);
        }
        if (*(short*)((nint)dateTime + 16) != *(short*)((nint)other + 16)) {
            return *(short*)((nint)dateTime + 16) > *(short*)((nint)other + 16);
        }
        if (*(short*)((nint)dateTime + 18) != *(short*)((nint)other + 18)) {
            return *(short*)((nint)dateTime + 18) > *(short*)((nint)other + 18);
        }
        return *(short*)dateTime > *(short*)other;
    }

    /// <summary>
    /// Mirror of IsEarlierOrSame; equal date and equal minutes-of-day give true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsLaterOrSame(DateTime* dateTime, DateTime* other) {
        if (*(byte*)((nint)dateTime + 22) == 0 || *(byte*)((nint)other + 22) == 0) {
            return false;
        }
        if (*(short*)((nint)dateTime + 20) != *(short*)((nint)other + 20)) {
            return *(short*)((nint)dateTime + 20) > *(short*)((nint)other + 20);
        }
        if (*(short*)((nint)dateTime + 16) != *(short*)((nint)other + 16)) {
            return *(short*)((nint)dateTime + 16) > *(short*)((nint)other + 16);
        }
        if (*(short*)((nint)dateTime + 18) != *(short*)((nint)other + 18)) {
            return *(short*)((nint)dateTime + 18) > *(short*)((nint)other + 18);
        }
        return *(short*)dateTime >= *(short*)other;
    }

    /// <summary>
    /// Compares only year, month and day and ignores the time. An invalid operand makes both this
    /// and IsSameDate return false, so they are not each other's negation.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsDifferentDate(DateTime* dateTime, DateTime* other) {
        if (*(byte*)((nint)dateTime + 22) == 0 || *(byte*)((nint)other + 22) == 0) {
            return false;
        }
        return *(short*)((nint)dateTime + 20) != *(short*)((nint)other + 20)
            || *(short*)((nint)dateTime + 16) != *(short*)((nint)other + 16)
            || *(short*)((nint)dateTime + 18) != *(short*)((nint)other + 18);
    }

    /// <summary>
    /// True only when both dates are valid and year, month and day all match.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsSameDate(DateTime* dateTime, DateTime* other) {
        if (*(byte*)((nint)dateTime + 22) == 0 || *(byte*)((nint)other + 22) == 0) {
            return false;
        }
        return *(short*)((nint)dateTime + 20) == *(short*)((nint)other + 20)
            && *(short*)((nint)dateTime + 16) == *(short*)((nint)other + 16)
            && *(short*)((nint)dateTime + 18) == *(short*)((nint)other + 18);
    }

    /// <summary>
    /// Advances one calendar day. On a month's last day the day rolls to 1 and the month goes up;
    /// from the 31st of month 12 the year goes up too. A month outside 1 to 12 matches no case, and
    /// nothing changes.
    /// </summary>
    internal static unsafe void NextDay(DateTime* dateTime) {
        if (*(byte*)((nint)dateTime + 22) == 0) {
            return;
        }
        short* month = (short*)((nint)dateTime + 16);
        short* day = (short*)((nint)dateTime + 18);
        short* year = (short*)((nint)dateTime + 20);
        switch (*month) {
        case 1:
        case 3:
        case 5:
        case 7:
        case 8:
        case 10:
            if (*day == 31) {
                *day = 1;
                (*month)++;
            } else {
                (*day)++;
            }
            break;
        case 2:
            // On the 28th of month 2, a leap year moves to the 29th; otherwise the month ends
            // here.
            if (*day == 28) {
                if (IsLeapYear(dateTime) == 1) {
                    (*day)++;
                } else {
                    *day = 1;
                    (*month)++;
                }
            } else if (*day == 29) {
                *day = 1;
                (*month)++;
            } else {
                (*day)++;
            }
            break;
        case 4:
        case 6:
        case 9:
        case 11:
            if (*day == 30) {
                *day = 1;
                (*month)++;
            } else {
                (*day)++;
            }
            break;
        case 12:
            if (*day == 31) {
                *day = 1;
                *month = 1;
                (*year)++;
            } else {
                (*day)++;
            }
            break;
        }
    }

    /// <summary>
    /// Steps back one calendar day. On day 1 the day becomes the last day of the previous month,
    /// and from month 1 the year also steps back. Months outside 1 to 12 are left as they are.
    /// </summary>
    internal static unsafe void PreviousDay(DateTime* dateTime) {
        if (*(byte*)((nint)dateTime + 22) == 0) {
            return;
        }
        short* month = (short*)((nint)dateTime + 16);
        short* day = (short*)((nint)dateTime + 18);
        short* year = (short*)((nint)dateTime + 20);
        switch (*month) {
        case 1:
            if (*day == 1) {
                *month = 12;
                (*year)--;
                *day = 31;
            } else {
                (*day)--;
            }
            break;
        // Each of these months follows a 31-day month, so day 1 steps back to the 31st.
        case 2:
        case 4:
        case 6:
        case 8:
        case 9:
        case 11:
            if (*day == 1) {
                (*month)--;
                *day = 31;
            } else {
                (*day)--;
            }
            break;
        case 3:
            // Day 1 of month 3 steps back to the 29th or 28th of month 2, decided by the year
            // already held.
            if (*day == 1) {
                *day = IsLeapYear(dateTime) != 0 ? (short)29 : (short)28;
                (*month)--;
            } else {
                (*day)--;
            }
            break;
        // Each of these months follows a 30-day month.
        case 5:
        case 7:
        case 10:
        case 12:
            if (*day == 1) {
                (*month)--;
                *day = 30;
            } else {
                (*day)--;
            }
            break;
        }
    }

    /// <summary>
    /// Copies every field the constructors write, including the valid flag, so the copy compares
    /// and steps exactly like source.
    /// </summary>
    internal static unsafe void CopyDateTime(DateTime* dateTime, DateTime* source) {
        *(short*)dateTime = *(short*)source;
        *(int*)((nint)dateTime + 4) = *(int*)((nint)source + 4);
        *(short*)((nint)dateTime + 8) = *(short*)((nint)source + 8);
        *(short*)((nint)dateTime + 10) = *(short*)((nint)source + 10);
        *(short*)((nint)dateTime + 12) = *(short*)((nint)source + 12);
        *(short*)((nint)dateTime + 14) = *(short*)((nint)source + 14);
        *(short*)((nint)dateTime + 16) = *(short*)((nint)source + 16);
        *(short*)((nint)dateTime + 18) = *(short*)((nint)source + 18);
        *(short*)((nint)dateTime + 20) = *(short*)((nint)source + 20);
        *(byte*)((nint)dateTime + 22) = *(byte*)((nint)source + 22);
    }

    /// <summary>
    /// Returns the count at offset 20, the same bound that GetDataListVariable checks.
    /// </summary>
    internal static unsafe int GetDataListCount(DataList* list) {
        return *(int*)((nint)list + 20);
    }

    /// <summary>
    /// Thin wrapper over the ANSI DispatchMessageA; the result is whatever the window procedure
    /// returned.
    /// </summary>
    internal static unsafe int DispatchMessage(tagMSG* lpMsg) {
        int result = DispatchMessageA(lpMsg);
        return result;
    }

    internal static void NoOperation1() {
    }

    internal static void NoOperation2() {
    }

    internal static void NoOperation3() {
    }

    internal static void NoOperation4() {
    }

    /// <summary>
    /// Passes awq and awm, cast to ushort, to SetTimeandDateForLastRec, then downloads through
    /// DwnldWebData. Returns 1 on success and 0 on failure. On failure, the error text is copied as
    /// ANSI into unmanaged memory and logged with the string at offset 179 of the station.
    /// </summary>
    internal static unsafe int GetArchiveDataFromServer(Station* pStation, byte* receiveBuffer) {
        System.IO.Stream dataStream = null;
        WebDownload download = new WebDownload(pStation);
        download.SetTimeandDateForLastRec((ushort)awq, (ushort)awm);
        if (download.DwnldWebData(ref dataStream) == 0) {
            string errorMsg = download.GetErrorMsg();
            sbyte* message = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(errorMsg).ToPointer();
            download.LogErrorMsg(message, (sbyte*)((nint)pStation + 179));
            // The ANSI copy is freed right after logging, so LogErrorMsg must not keep the
            // pointer.
            System.Runtime.InteropServices.Marshal.FreeHGlobal((System.IntPtr)message);
            return 0;
        }
        return 1;
    }

    /// <summary>
    /// Same steps as the overload above, but the stream filled by DwnldWebData goes back to the
    /// caller through dataStream.
    /// </summary>
    internal static unsafe int GetArchiveDataFromServer(Station* pStation, ref System.IO.Stream dataStream) {
        WebDownload download = new WebDownload(pStation);
        download.SetTimeandDateForLastRec((ushort)awq, (ushort)awm);
        if (download.DwnldWebData(ref dataStream) == 0) {
            string errorMsg = download.GetErrorMsg();
            sbyte* message = (sbyte*)System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(errorMsg).ToPointer();
            download.LogErrorMsg(message, (sbyte*)((nint)pStation + 179));
            System.Runtime.InteropServices.Marshal.FreeHGlobal((System.IntPtr)message);
            return 0;
        }
        return 1;
    }

    internal static void NoOperation5() {
    }

    /// <summary>
    /// Zeroes both words, then stores at offset 0 the pointer that dup returns when called on this
    /// same object. The count at offset 4 starts at 0.
    /// </summary>
    internal static unsafe std.fz* ConstructEventList(std.fz* list) {
        *(int*)list = 0;
        *(int*)((nint)list + 4) = 0;
        *(int*)list = (int)dup((std.gh*)list, 0, 0);
        return list;
    }

    /// <summary>
    /// Reads the count at offset 4.
    /// </summary>
    internal static unsafe uint GetEventListSize(std.fz* list) {
        return (uint)(*(int*)((nint)list + 4));
    }

    internal static unsafe std.ga* ConstructEventListIterator(std.ga* iterator) {
        *(int*)iterator = 0;
        return iterator;
    }

    /// <summary>
    /// The stored value starts 8 bytes into the node the iterator points at.
    /// </summary>
    internal static unsafe EventClass* GetEventListIteratorValue(std.ga* iterator) {
        return (EventClass*)(*(int*)iterator + 8);
    }

    /// <summary>
    /// The first word of each node is taken as the pointer to the following node.
    /// </summary>
    internal static unsafe std.ga* AdvanceEventListIterator(std.ga* iterator) {
        std.gg** node = (std.gg**)(*(int*)iterator);
        *(int*)iterator = *(int*)node;
        return iterator;
    }

    internal static unsafe std.fw* ConstructEventListConstIterator(std.fw* iterator) {
        *(int*)iterator = 0;
        return iterator;
    }

    /// <summary>
    /// Steps exactly as AdvanceEventListIterator does.
    /// </summary>
    internal static unsafe std.fw* AdvanceEventListConstIterator(std.fw* iterator) {
        std.gg** node = (std.gg**)(*(int*)iterator);
        *(int*)iterator = *(int*)node;
        return iterator;
    }

    internal static unsafe EventClass* GetEventListConstIteratorValue(std.fv* iterator) {
        return (EventClass*)(*(int*)iterator + 8);
    }

    /// <summary>
    /// Same construction as ConstructEventList, with duq supplying the pointer at offset 0.
    /// </summary>
    internal static unsafe std.gb* ConstructIteratorList(std.gb* list) {
        *(int*)list = 0;
        *(int*)((nint)list + 4) = 0;
        *(int*)list = (int)duq((std.gk*)list, 0, 0);
        return list;
    }

    /// <summary>
    /// The end position is the pointer kept at offset 0 of the list, the one set during
    /// construction.
    /// </summary>
    internal static unsafe std.gc* GetIteratorListEnd(std.gb* list, std.gc* result) {
        *(int*)result = *(int*)list;
        return result;
    }

    internal static unsafe uint GetIteratorListSize(std.gb* list) {
        return (uint)(*(int*)((nint)list + 4));
    }

    internal static unsafe std.gc* ConstructIteratorListIterator(std.gc* iterator) {
        *(int*)iterator = 0;
        return iterator;
    }

    /// <summary>
    /// As with event lists, the value sits 8 bytes into the node.
    /// </summary>
    internal static unsafe std.ga* GetIteratorListIteratorValue(std.gc* iterator) {
        return (std.ga*)(*(int*)iterator + 8);
    }

    /// <summary>
    /// Two iterators are equal exactly when they hold the same node pointer.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool EventListIteratorsDiffer(std.fy* iterator, std.fy* _Right) {
        return *(int*)iterator != *(int*)_Right;
    }

    /// <summary>
    /// Deletes only the node whose pointer is at offset 0; the word itself is not cleared.
    /// </summary>
    internal static unsafe void FreeEventListHead(std.gh* list) {
        std.gg* head = (std.gg*)(*(int*)list);
        delete((void*)head);
    }

    internal static unsafe void FreeIteratorListHead(std.gk* list) {
        std.gj* head = (std.gj*)(*(int*)list);
        delete((void*)head);
    }

    internal static unsafe int SetCurrentDirectory(sbyte* lpPathName) {
        int result = SetCurrentDirectoryA(lpPathName);
        return result;
    }

    internal static unsafe int CreateDirectory(sbyte* lpPathName, _SECURITY_ATTRIBUTES* lpSecurityAttributes) {
        int result = CreateDirectoryA(lpPathName, lpSecurityAttributes);
        return result;
    }

    /// <summary>
    /// Looks up a data list with dqv, using the DataSets pointer at offset 1148 of the station and
    /// the short at 1152.
    /// </summary>
    internal static unsafe DataList* GetCurrentDataList(Station* station) {
        return dqv((DataSets*)(*(int*)((nint)station + 1148)), *(short*)((nint)station + 1152));
    }

    internal static unsafe std._Container_proxy* ConstructContainerProxy(std._Container_proxy* proxy) {
        *(int*)proxy = 0;
        *(int*)((nint)proxy + 4) = 0;
        return proxy;
    }

    internal static unsafe std._Iterator_base12* ConstructIteratorBase(std._Iterator_base12* iterator) {
        *(int*)iterator = 0;
        *(int*)((nint)iterator + 4) = 0;
        return iterator;
    }

    internal static unsafe void DestroyIteratorBase(std._Iterator_base12* iterator) {
    }

    internal static void NoOperation6() {
    }

    /// <summary>
    /// Elements are 36 bytes, counted between the begin pointer at 0 and the end pointer at 4.
    /// Begin 1000 and end 1108 give 3.
    /// </summary>
    internal static unsafe uint GetExpModInfoCount(std.go* vector) {
        return (uint)((*(int*)((nint)vector + 4) - *(int*)vector) / 36);
    }

    /// <summary>
    /// Returns begin plus 36 × _Pos. Nothing here checks the range, so _Pos must be below
    /// GetExpModInfoCount.
    /// </summary>
    internal static unsafe ExpModInfo_Tag* GetExpModInfoAt(std.go* vector, uint _Pos) {
        return (ExpModInfo_Tag*)(*(int*)vector + (int)(_Pos * 36u));
    }

    /// <summary>
    /// Calls fmb on the vector, then sets end equal to begin so the count reads 0.
    /// </summary>
    internal static unsafe void ClearExpModInfoVector(std.go* vector) {
        fmb((std._Container_base0*)vector);
        *(int*)((nint)vector + 4) = *(int*)vector;
    }

    /// <summary>
    /// Elements are 4-byte pointers, so the byte span is shifted right by 2; 24 bytes give 6.
    /// </summary>
    internal static unsafe uint GetCommandPtrsCount(std.gp* vector) {
        return (uint)(*(int*)((nint)vector + 4) - *(int*)vector >> 2);
    }

    /// <summary>
    /// _Pos must be below GetCommandPtrsCount, since nothing here checks it.
    /// </summary>
    internal static unsafe CommandPtrs** GetCommandPtrsAt(std.gp* vector, uint _Pos) {
        return (CommandPtrs**)(*(int*)vector + (int)(_Pos * 4u));
    }

    internal static unsafe void ClearCommandPtrsVector(std.gp* vector) {
        fmb((std._Container_base0*)vector);
        *(int*)((nint)vector + 4) = *(int*)vector;
    }

    /// <summary>
    /// Same construction as ConstructEventList, with dww supplying the pointer at offset 0.
    /// </summary>
    internal static unsafe std.gn* ConstructModuleInfoList(std.gn* list) {
        *(int*)list = 0;
        *(int*)((nint)list + 4) = 0;
        *(int*)list = (int)dww((std.gw*)list, 0, 0);
        return list;
    }

    /// <summary>
    /// As in GetIteratorListEnd, the end position is the pointer at offset 0.
    /// </summary>
    internal static unsafe std.gq* GetModuleInfoListEnd(std.gn* list, std.gq* result) {
        *(int*)result = *(int*)list;
        return result;
    }

    internal static unsafe uint GetModuleInfoListSize(std.gn* list) {
        return (uint)(*(int*)((nint)list + 4));
    }

    internal static unsafe std.gq* ConstructModuleInfoListIterator(std.gq* iterator) {
        *(int*)iterator = 0;
        return iterator;
    }

    /// <summary>
    /// The value sits 8 bytes into the node.
    /// </summary>
    internal static unsafe ModuleInfo* GetModuleInfoListIteratorValue(std.gq* iterator) {
        return (ModuleInfo*)(*(int*)iterator + 8);
    }

    /// <summary>
    /// Follows the node's first word to the next node.
    /// </summary>
    internal static unsafe std.gq* AdvanceModuleInfoListIterator(std.gq* iterator) {
        std.gv** node = (std.gv**)(*(int*)iterator);
        *(int*)iterator = *(int*)node;
        return iterator;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool ModuleInfoListIteratorsDiffer(std.gm* iterator, std.gm* _Right) {
        return *(int*)iterator != *(int*)_Right;
    }
}
