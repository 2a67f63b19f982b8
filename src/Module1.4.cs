/*
 * Computes derived weather values such as the THW and THSW indexes and air density, and treats
 * -32768 as a missing-value marker that passes straight through. It also packs and unpacks fields
 * of a WeatherDataObject, including bit fields in bHardwareType and bTxFlags and a one-byte ET
 * value. Record access works on a file with a 212-byte header followed by fixed-length records,
 * and maps logical record numbers to physical ones by skipping two reserved slots for each day
 * that has records. A WeatherDatabase carries shared cursor state (current database, open file,
 * current date, day index and bKeeper) that the read, seek and count methods update. A
 * RainDatabase holds one record per year with monthly totals and a year total.
 */
using static WatchLinkWeatLinkService.Module1;

internal partial class Module1
{
    /// <summary>
    /// Chooses among several paths by temperature and wind. Any missing input, or a missing result
    /// from fcg, yields -32768. Up to 93.2 the fcf value is combined with the fcg value. From 144
    /// upward the fcg value is used as is. In between, a wind adjustment is added, and a sum of
    /// 1000 or more is reported as missing.
    /// </summary>
    internal static float CalcThwIndex(float tempValue, float humValue, float speedValue)
    {
        float result;
        if (tempValue == -32768f || humValue == -32768f || speedValue == -32768f)
        {
            result = -32768f;
        }
        else
        {
            float thw;
            float num5 = fcg(tempValue, humValue);
            if (num5 == -32768f)
            {
                thw = -32768f;
            }
            else if (tempValue <= 93.2)
            {
                float num = fcf(tempValue, speedValue);
                if (num == -32768f)
                {
                    thw = num5;
                }
                else
                {
                    // Adds only fcf's deviation from the raw temperature to num5. For example,
                    // num5 75, num 68 and temp 72 give 75 + 68 - 72 = 71.
                    thw = (float)((double)num5 + (double)num - tempValue);
                }
            }
            else if (tempValue >= 144.0)
            {
                thw = num5;
            }
            else
            {
                // Speed is capped at 180 before the adjustment functions see it. Speeds of 6 or
                // less leave the fcg value unchanged.
                if (speedValue > 180.0)
                {
                    speedValue = 180f;
                }
                if (speedValue <= 6.0)
                {
                    thw = num5;
                }
                else
                {
                    if (speedValue > 70.0)
                    {
                        num5 = (float)((double)num5 + (double)fci(tempValue, speedValue));
                    }
                    else
                    {
                        num5 = (float)((double)num5 + (double)fch(tempValue, speedValue));
                    }
                    if (num5 >= 1000.0)
                    {
                        thw = -32768f;
                    }
                    else
                    {
                        thw = num5;
                    }
                }
            }
            result = thw;
        }
        return result;
    }

    /// <summary>
    /// Starts from CalcThwIndex, which is called with the uncapped speed, and adds a radiation term
    /// scaled by a wind-dependent factor. The result is rounded to one decimal place, and a value
    /// of 1000 or more becomes -32768.
    /// </summary>
    internal static float CalcThswIndex(float tempValue, float humValue, float speedValue, float extraRad)
    {
        float result;
        if (extraRad == -32768f)
        {
            result = -32768f;
        }
        else
        {
            float thsw;
            float windchillValue = CalcThwIndex(tempValue, humValue, speedValue);
            if (windchillValue == -32768f)
            {
                thsw = -32768f;
            }
            else
            {
                // The 45 cap applies only to the radiation factor below, not to the THW call
                // above.
                if (speedValue > 45.0)
                {
                    speedValue = 45f;
                }
                float num;
                if (speedValue < 6.7)
                {
                    num = (float)(0.101 * extraRad);
                }
                else
                {
                    // At speed 10 the factor is 1.1 / 12.5 = 0.088, so extraRad 500 adds 44. At
                    // the 6.7 boundary the factor is about 0.0999, close to the fixed 0.101 used
                    // below it.
                    num = (float)(1.1 / (8.0 + 0.45 * speedValue) * extraRad);
                }
                windchillValue = (float)((double)windchillValue + (double)num);
                // Rounds half up to tenths: 85.26 becomes floor(853.1) = 853, which divides back
                // to 85.3.
                windchillValue = (float)floor(windchillValue * 10.0 + 0.5);
                windchillValue = (float)(windchillValue / 10.0);
                if (windchillValue >= 1000.0)
                {
                    thsw = -32768f;
                }
                else
                {
                    thsw = windchillValue;
                }
            }
            result = thsw;
        }
        return result;
    }

    /// <summary>
    /// Returns tempValue unchanged; humValue is not used.
    /// </summary>
    internal static float GetTemperature(float tempValue, float humValue)
    {
        float result = tempValue;
        return result;
    }

    /// <summary>
    /// Converts Fahrenheit to Celsius and inches to millimetres, then subtracts the vapour partial
    /// pressure from the total pressure before scaling by the dry-air density at 0 °C and 760 mmHg.
    /// </summary>
    internal static float CalcAirDensity(float tempValue, float barValue, float humValue)
    {
        float result;
        if (humValue == -32768f || tempValue == -32768f || barValue == -32768f)
        {
            result = -32768f;
        }
        else
        {
            double num = (tempValue - 32.0) * 5.0 / 9.0;
            double num2 = barValue * 25.4;
            double num4 = humValue / 100.0;
            // Saturation vapour pressure from the Magnus-type formula in hPa, multiplied by about
            // 0.75006 to give mmHg so it matches num2. For 68 °F, num is 20.
            double num3 = 6.112 * exp(17.62 * num / (num + 243.12)) * 0.7500612746907473;
            // The 0.06243 factor gives lb/ft³. When dav is non-zero, multiplying by 16.01846 turns
            // that back into kg/m³.
            float num5 = (float)(0.06243 * (1.2929 * (273.13 / (num + 273.13)) * (num2 - num3 * num4) / 760.0));
            if (dav == 0)
            {
                result = num5;
            }
            else
            {
                result = (float)(16.01846 * num5);
            }
        }
        return result;
    }

    /// <summary>
    /// drc writes the formatted date into the caller's buffer. The same pointer is returned so the
    /// call can be used inline.
    /// </summary>
    internal static unsafe sbyte* GetRecordDateString(DataRecordObject* ptr, sbyte* dateStr)
    {
        drc(&ptr->wRecordDate, dateStr);
        sbyte* result = dateStr;
        return result;
    }

    /// <summary>
    /// Copies only month, day and year into the record date, and always reports success.
    /// </summary>
    internal static unsafe bool SetRecordDate(DataRecordObject* ptr, DateTime* dateValue)
    {
        SetDate(&ptr->wRecordDate, dateValue->wMonth, dateValue->wDay, dateValue->wYear);
        bool result = true;
        return result;
    }

    /// <summary>
    /// Resets a record to its empty state. Most measurements get -32768; some byte-sized or extra
    /// fields get -1. bET 255 is what GetET reads as missing, and recordTime -32768 keeps
    /// HasValidTime false until SetRecordTime is called.
    /// </summary>
    internal static unsafe void InitWeatherData(WeatherDataObject* ptr)
    {
        ptr->arcType = 1;
        ptr->arcPer = 0;
        ptr->bHardwareType = 0;
        ptr->bTxFlags = 0;
        ptr->recordTime = -32768;
        ptr->outTemp = -32768;
        ptr->highTemp = -32768;
        ptr->lowTemp = -32768;
        ptr->inHum = -32768;
        ptr->outHum = -32768;
        ptr->windSpeed = -32768;
        ptr->appWindSpeed = -32768;
        ptr->hourlyRain = 0;
        ptr->barometer = -32768;
        ptr->dewPoint = -32768;
        ptr->windChill = -32768;
        ptr->avgTemp = -1;
        ptr->windDir = -1;
        ptr->varipak = 0;
        ptr->highAppWindSpeed = -32768;
        ptr->highAppWindDir = -32768;
        ptr->highOutDewPoint = -1;
        ptr->lowOutDewPoint = -1;
        ptr->bReserved = -1;
        ptr->bET = 255;
        ptr->monthRain = -32768;
        // One loop covers three array sizes: the extra values use 7 slots, sun hours, soil and
        // leaf use the first 6, and extra humidities and temperatures use the first 4.
        for (int index = 0; index < 7; index++)
        {
            ptr->extraValues1[index] = -1;
            ptr->extraValues2[index] = -1;
            if (index < 6)
            {
                ptr->sunHours[index] = -32768;
                ptr->soilTemp[index] = -1;
                ptr->leafTemp[index] = -1;
                if (index < 4)
                {
                    ptr->extraHumidities[index] = -1;
                    ptr->extraTemp[index] = -1;
                }
            }
        }
    }

    /// <summary>
    /// True only for archive type 1 records whose time has been set away from the -32768 marker.
    /// </summary>
    internal static unsafe bool HasValidTime(WeatherDataObject* ptr)
    {
        bool result;
        if (ptr->arcType == 1 && ptr->recordTime != -32768)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    internal static unsafe short GetRecordTime(WeatherDataObject* ptr)
    {
        short result = ptr->recordTime;
        return result;
    }

    /// <summary>
    /// Accepts minutes of the day from 1 to 1440; 0 and negative values are rejected. The time is
    /// kept in both recordTime and the record date so the two stay in step.
    /// </summary>
    internal static unsafe bool SetRecordTime(WeatherDataObject* ptr, short timeValue)
    {
        bool result;
        if (timeValue > 0 && timeValue <= 1440)
        {
            ptr->recordTime = timeValue;
            ptr->wRecordDate.Time = timeValue;
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    internal static unsafe int GetArchivePeriod(WeatherDataObject* ptr)
    {
        // The byte cast undoes the sbyte storage, so stored values read back as 0 to 255.
        int result = (byte)ptr->arcPer;
        return result;
    }

    internal static unsafe bool SetArchivePeriod(WeatherDataObject* ptr, short arcPer)
    {
        bool result;
        if (arcPer >= 1 && arcPer <= 255)
        {
            // Values from 128 to 255 are stored as negative sbytes. For example, 200 is stored as
            // -56 and GetArchivePeriod returns 200 again.
            ptr->arcPer = (sbyte)arcPer;
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// Bit 5 (mask 32) of bHardwareType is the mark flag. Bits 0-3 hold the icon and bit 4 holds
    /// the edit status, so each setter masks only its own bits.
    /// </summary>
    internal static unsafe void SetMarkFlag(WeatherDataObject* ptr)
    {
        ptr->bHardwareType = (sbyte)((byte)ptr->bHardwareType | 32);
    }

    internal static unsafe void ClearMarkFlag(WeatherDataObject* ptr)
    {
        ptr->bHardwareType = (sbyte)((byte)ptr->bHardwareType & 223);
    }

    internal static unsafe bool IsMarked(WeatherDataObject* ptr)
    {
        bool result;
        if (((byte)ptr->bHardwareType & 32) != 0)
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    internal static unsafe short GetIcon(WeatherDataObject* ptr)
    {
        short result = (short)((byte)ptr->bHardwareType & 15);
        return result;
    }

    internal static unsafe bool SetIcon(WeatherDataObject* ptr, short wIcon)
    {
        bool result;
        if (wIcon >= 0 && wIcon <= 15)
        {
            // Keeps the high nibble (mask 240) and replaces the low nibble with the icon.
            ptr->bHardwareType = (sbyte)(((byte)ptr->bHardwareType & 240) | (wIcon & 15));
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    internal static unsafe short GetEditStatus(WeatherDataObject* ptr)
    {
        short result = (short)(((byte)ptr->bHardwareType & 16) >> 4);
        return result;
    }

    /// <summary>
    /// Any non-zero editStatus sets bit 4, and zero clears it with mask 239. Always returns true.
    /// </summary>
    internal static unsafe bool SetEditStatus(WeatherDataObject* ptr, short editStatus)
    {
        if (editStatus != 0)
        {
            ptr->bHardwareType = (sbyte)((byte)ptr->bHardwareType | 16);
        }
        else
        {
            ptr->bHardwareType = (sbyte)((byte)ptr->bHardwareType & 239);
        }
        bool result = true;
        return result;
    }

    /// <summary>
    /// The transmitter id lives in bits 0-2 of bTxFlags. Bit 4 of the same byte is the ET sign used
    /// by GetET and SetET.
    /// </summary>
    internal static unsafe short GetTransmitterId(WeatherDataObject* ptr)
    {
        short result = (short)((byte)ptr->bTxFlags & 7);
        return result;
    }

    internal static unsafe bool SetTransmitterId(WeatherDataObject* ptr, short txIdValue)
    {
        bool result;
        if (txIdValue >= 0 && txIdValue <= 7)
        {
            ptr->bTxFlags = (sbyte)(((byte)ptr->bTxFlags & 248) | (txIdValue & 7));
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    }

    /// <summary>
    /// A negative varipak is reported as the -32768 marker, so callers test one value for missing.
    /// </summary>
    internal static unsafe short GetWindSamples(WeatherDataObject* ptr)
    {
        short result;
        if (ptr->varipak < 0)
        {
            result = -32768;
        }
        else
        {
            result = ptr->varipak;
        }
        return result;
    }

    /// <summary>
    /// Negative input is normalised to -32768, which GetWindSamples treats as missing.
    /// </summary>
    internal static unsafe bool SetWindSamples(WeatherDataObject* ptr, short samplesValue)
    {
        if (samplesValue < 0)
        {
            samplesValue = -32768;
        }
        ptr->varipak = samplesValue;
        bool result = true;
        return result;
    }

    /// <summary>
    /// Subtracts a rounded count based on 50 + 1.25 × id from the archive period's seconds divided
    /// by 2.5 + id/16. For arcPer 30 and id 0, actMinTime is (int)(36 + 0.5) = 36 and the result is
    /// 720 - 36 = 684. For id 1 it is (int)(702.4 - 35) = 667.
    /// </summary>
    internal static unsafe short GetExpectedWindSamples(WeatherDataObject* ptr)
    {
        short actMinTime = (short)(int)((byte)ptr->arcPer * 60.0 / (50.0 + GetTransmitterId(ptr) * 1.25) + 0.5);
        short result = (short)(int)((byte)ptr->arcPer * 60 / (2.5 + GetTransmitterId(ptr) / 16.0) - actMinTime);
        return result;
    }

    /// <summary>
    /// Divides the stored sample count by the expected count from GetExpectedWindSamples and clamps
    /// the result to 0-100. For example, 342 of 684 gives 50. A missing count gives -32768, and an
    /// expected count of zero or less gives 0.
    /// </summary>
    internal static unsafe float GetReceptionPercent(WeatherDataObject* ptr)
    {
        float result;
        float pcTemp = GetWindSamples(ptr);
        short minutes = GetExpectedWindSamples(ptr);
        if (pcTemp == -32768f)
        {
            result = -32768f;
        }
        else if (minutes > 0)
        {
            float num = (float)(pcTemp * 100.0 / (float)minutes);
            if (num > 100.0)
            {
                num = 100f;
            }
            else if (num < 0.0)
            {
                num = 0f;
            }
            result = num;
        }
        else
        {
            result = 0f;
        }
        return result;
    }

    internal static unsafe sbyte GetRainCode(WeatherDataObject* ptr)
    {
        // hourlyRain is reinterpreted as unsigned 16-bit before fbz sees it, so negative shorts
        // arrive as large values.
        sbyte result = fbz((ushort)ptr->hourlyRain);
        return result;
    }

    /// <summary>
    /// bET holds thousandths in the standard unit, with 255 meaning missing. When standardUnits is
    /// false and dbq is 1, the value is also scaled by 25.4. Bit 4 of bTxFlags gives the sign, so
    /// for example bET 100 with that bit set reads -0.1.
    /// </summary>
    internal static unsafe float GetET(WeatherDataObject* ptr, bool standardUnits)
    {
        float et;
        if (ptr->bET == 255)
        {
            et = -32768f;
        }
        else
        {
            float result;
            if (standardUnits || dbq != 1)
            {
                result = (float)(ptr->bET / 1000.0);
            }
            else
            {
                result = (float)(ptr->bET * 25.4 / 1000.0);
            }
            if (((byte)ptr->bTxFlags & 16) != 0)
            {
                et = -result;
            }
            else
            {
                et = result;
            }
        }
        return et;
    }

    internal static unsafe sbyte* GetETString(WeatherDataObject* ptr, sbyte* s)
    {
        // Passes false for standardUnits, so the text follows the dbq setting.
        float value = GetET(ptr, false);
        sbyte* result = fcz(value, s, true);
        return result;
    }

    /// <summary>
    /// Stores the magnitude in thousandths, rounded half up, and records the sign in bit 4 of
    /// bTxFlags. Input is first divided by 25.4 when standardUnits is false and dbq is 1.
    /// Magnitudes above 0.254 become 255, which GetET reads back as missing, while 0.254 itself
    /// rounds to 254. For example, 0.1 is stored as 100.
    /// </summary>
    internal static unsafe void SetET(WeatherDataObject* ptr, float etValue, bool standardUnits)
    {
        byte bET;
        if (etValue < 0.0)
        {
            if (!standardUnits && dbq == 1)
            {
                etValue = (float)(etValue / 25.4);
            }
            if (etValue < -0.254f)
            {
                bET = 255;
            }
            else
            {
                bET = (byte)((uint)floor(-etValue * 1000.0 + 0.5) & 255u);
            }
            ptr->bTxFlags = (sbyte)((byte)ptr->bTxFlags | 16);
        }
        else
        {
            if (!standardUnits && dbq == 1)
            {
                etValue = (float)(etValue / 25.4);
            }
            if (etValue > 0.254f)
            {
                bET = 255;
            }
            else
            {
                bET = (byte)((uint)floor(etValue * 1000.0 + 0.5) & 255u);
            }
            ptr->bTxFlags = (sbyte)((byte)ptr->bTxFlags & 239);
        }
        ptr->bET = bET;
    }

    internal static unsafe sbyte* GetSoilString(WeatherDataObject* ptr, WeatherDataID soilVar, sbyte* s)
    {
        // The soil reading is truncated toward zero to a short before formatting.
        float soilValue = ffu(ptr, soilVar);
        sbyte* result = fdc((short)(int)soilValue, s);
        return result;
    }

    internal static unsafe sbyte* GetLeafString(WeatherDataObject* ptr, WeatherDataID leafVar, sbyte* s)
    {
        // The leaf reading is truncated toward zero to a short before formatting, as for soil.
        float leafValue = ffx(ptr, leafVar);
        sbyte* result = fdc((short)(int)leafValue, s);
        return result;
    }

    /// <summary>
    /// Seeks to offset 0 and reads the 212-byte header. Returns the _read result, or -1 if the seek
    /// fails.
    /// </summary>
    internal static unsafe int ReadHeader(HeaderBlock* hbhPtr, int fd)
    {
        int num;
        if (_lseek(fd, 0, 0) < 0)
        {
            num = -1;
        }
        else
        {
            num = _read(fd, (void*)hbhPtr, 212u);
        }
        return num;
    }

    /// <summary>
    /// Writes the header back at offset 0, mirroring ReadHeader. Record data starts right after
    /// these 212 bytes (see SeekRecord).
    /// </summary>
    internal static unsafe int WriteHeader(HeaderBlock* hbhPtr, int fd)
    {
        int num;
        if (_lseek(fd, 0, 0) < 0)
        {
            num = -1;
        }
        else
        {
            num = _write(fd, (void*)hbhPtr, 212u);
        }
        return num;
    }

    internal static unsafe void InitHeader(HeaderBlock* hbhPtr)
    {
        // Zeroes the whole header so any bytes not set below are 0.
        memset((void*)hbhPtr, 0, 212u);
        hbhPtr->szPrefix[0] = 87;
        hbhPtr->szPrefix[1] = 68;
        hbhPtr->szPrefix[2] = 65;
        hbhPtr->szPrefix[3] = 84;
        hbhPtr->szPrefix[4] = 53;
        hbhPtr->szPrefix[5] = 46;
        hbhPtr->szPrefix[6] = 51;
        hbhPtr->szPrefix[14] = 5;
        hbhPtr->szPrefix[15] = 3;
    }

    /// <summary>
    /// Closes the file first so CloseDatabaseFile can write the header while the state is still
    /// intact. Setting nCurrentDatabase to -1 makes the next read or write fail its range check and
    /// go through fgr or fgs again.
    /// </summary>
    internal static unsafe int ResetDatabase(WeatherDatabase* wdbhPtr)
    {
        CloseDatabaseFile(wdbhPtr);
        wdbhPtr->nCurrentDatabase = -1;
        wdbhPtr->nDatabases = 0;
        wdbhPtr->pDataRecord = null;
        wdbhPtr->cRecordLongs.nLongs = 0;
        int res = 0;
        return res;
    }

    internal static unsafe int SetDatabasePath(WeatherDatabase* wdbhPtr, sbyte* pathName)
    {
        // Resetting first closes any previously open file before the path is replaced. The result
        // is whatever fgq returns.
        ResetDatabase(wdbhPtr);
        strcpy(wdbhPtr->szPath, pathName);
        int num = fgq(wdbhPtr);
        return num;
    }

    /// <summary>
    /// A handle of 0 or less counts as not open, so repeated calls do nothing. The start of the
    /// WeatherDatabase is reinterpreted as the 212-byte header block and written back before the
    /// close.
    /// </summary>
    internal static unsafe int CloseDatabaseFile(WeatherDatabase* wdbhPtr)
    {
        if (wdbhPtr->nOpenFile > 0)
        {
            WriteHeader((HeaderBlock*)wdbhPtr, wdbhPtr->nOpenFile);
            close(wdbhPtr->nOpenFile);
            wdbhPtr->nCurrentDatabase = -1;
            wdbhPtr->nOpenFile = -1;
        }
        int res = 0;
        return res;
    }

    /// <summary>
    /// recNo is an absolute record number. Subtracting the current database's firstRec gives the
    /// file-relative index that SeekRecord needs.
    /// </summary>
    internal static unsafe int WriteRecordAt(WeatherDatabase* wdbPtr, DataRecord* pRec, int recNo)
    {
        int num;
        int num3 = SeekRecord(wdbPtr, recNo - wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec);
        if (num3 == -1)
        {
            num = -1;
        }
        else if (num3 == -5)
        {
            num = -1;
        }
        else if (_write(wdbPtr->nOpenFile, (void*)pRec, (uint)wdbPtr->recordLength) == -1)
        {
            num = -1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Converts a logical record number, which skips two reserved slots at the start of each day
    /// that has records, into a physical slot and writes there. The database is reloaded through
    /// fgs first if the number lies outside the current database's logical range.
    /// </summary>
    internal static unsafe int WriteRecord(WeatherDatabase* wdbPtr, DataRecord* pRec, int recNo)
    {
        int num;
        if (wdbPtr->nCurrentDatabase < 0
            || recNo < wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec - wdbPtr->dbds[wdbPtr->nCurrentDatabase].missing
            || recNo > wdbPtr->dbds[wdbPtr->nCurrentDatabase].lastRec - wdbPtr->dbds[wdbPtr->nCurrentDatabase].missed)
        {
            if (fgs(wdbPtr, recNo) == -1)
            {
                return -1;
            }
        }
        // With days of 50 and 30 slots starting at 0 and 50, logical index 60 becomes 62. That is
        // at least 50, so 2 more are added for the next day, giving 64, which is below 80, so the
        // search stops. Physical 64 is the 12th data slot of day 2 (its data slots run 52-79).
        recNo = recNo - (wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec - wdbPtr->dbds[wdbPtr->nCurrentDatabase].missing);
        recNo = recNo + 2;
        int index2 = 1;
        while (index2 < 32)
        {
            if (wdbPtr->header.months[index2].numRec > 0)
            {
                if (recNo >= wdbPtr->header.months[index2].firstRec + wdbPtr->header.months[index2].numRec)
                {
                    recNo = recNo + 2;
                }
                else
                {
                    break;
                }
            }
            index2++;
        }
        // Running through all 31 days means the number fell past the last day with records.
        if (index2 == 32)
        {
            num = -1;
        }
        else
        {
            // Adds firstRec back because WriteRecordAt expects an absolute number.
            num = WriteRecordAt(wdbPtr, pRec, recNo + wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec);
        }
        return num;
    }

    /// <summary>
    /// Inverse of the mapping in WriteRecord. num4 starts at the database's missing count and gains
    /// 2 for each day with records up to the one that holds recNo; the result is recNo minus num4.
    /// Using the WriteRecord example, physical 64 gives 64 - 4 = 60.
    /// </summary>
    internal static unsafe int GetLogicalRecordNumber(WeatherDatabase* wdbPtr, int recNo)
    {
        if (wdbPtr->nCurrentDatabase < 0
            || recNo < wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec
            || recNo > wdbPtr->dbds[wdbPtr->nCurrentDatabase].lastRec)
        {
            if (fgr(wdbPtr, recNo) == -1)
            {
                return -1;
            }
        }
        short num4 = wdbPtr->dbds[wdbPtr->nCurrentDatabase].missing;
        for (int index2 = 1; index2 <= 31; index2++)
        {
            if (wdbPtr->header.months[index2].numRec > 0)
            {
                num4 = (short)(num4 + 2);
                if (recNo < wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec + wdbPtr->header.months[index2].firstRec + wdbPtr->header.months[index2].numRec)
                {
                    short num2 = (short)(recNo - (wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec + wdbPtr->header.months[index2].firstRec));
                    // A record in one of a day's two reserved slots reduces the offset so it maps
                    // to that day's first data record. For example, physical 50 and 51 both give
                    // 48.
                    if (num2 < 2)
                    {
                        num4 = (short)(num4 - (2 - num2));
                    }
                    break;
                }
            }
        }
        int res = recNo - num4;
        return res;
    }

    /// <summary>
    /// Reads the record at an absolute number and then sets nMonthIndex and curDate from the header
    /// entry whose range holds it. If no day matches, the index ends at 32.
    /// </summary>
    internal static unsafe int ReadRecord(WeatherDatabase* wdbPtr, DataRecord* pRec, int recNo)
    {
        // Clearing bKeeper makes the next ReadNextRecord search days from 1 again, because this
        // read moves the file position.
        wdbPtr->bKeeper = 0;
        int num;
        if (wdbPtr->nCurrentDatabase < 0
            || recNo < wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec
            || recNo > wdbPtr->dbds[wdbPtr->nCurrentDatabase].lastRec)
        {
            if (fgr(wdbPtr, recNo) == -1)
            {
                return -1;
            }
        }
        if (SeekRecord(wdbPtr, recNo - wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec) == -1)
        {
            num = -1;
        }
        else if (_read(wdbPtr->nOpenFile, (void*)pRec, (uint)wdbPtr->recordLength) == -1)
        {
            num = -1;
        }
        else
        {
            int num2 = recNo - wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec;
            int i;
            for (i = 1; i <= 31; i++)
            {
                if (num2 >= wdbPtr->header.months[i].firstRec && num2 < wdbPtr->header.months[i].firstRec + wdbPtr->header.months[i].numRec)
                {
                    break;
                }
            }
            wdbPtr->nMonthIndex = i;
            SetDate(&wdbPtr->curDate, wdbPtr->dbds[wdbPtr->nCurrentDatabase].month, (short)wdbPtr->nMonthIndex, wdbPtr->dbds[wdbPtr->nCurrentDatabase].year);
            // Only type 1 records carry a time of day. Other types get Time -1 with minutes and
            // seconds zeroed.
            if (pRec->type == 1)
            {
                wdbPtr->curDate.Time = pRec->record.wrd.wRecordDate;
                SplitMinutesOfDay(&wdbPtr->curDate);
            }
            else
            {
                wdbPtr->curDate.Time = -1;
                wdbPtr->curDate.wSecond = 0;
                wdbPtr->curDate.wMinute = 0;
            }
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Same logical-to-physical mapping as WriteRecord, but the result stays file-relative and goes
    /// to SeekRecord directly. SeekRecord clears bKeeper. Unlike ReadRecord, SplitMinutesOfDay is
    /// not called here.
    /// </summary>
    internal static unsafe int ReadLogicalRecord(WeatherDatabase* wdbPtr, DataRecord* pRec, int recNo)
    {
        int num;
        if (wdbPtr->nCurrentDatabase < 0
            || recNo < wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec - wdbPtr->dbds[wdbPtr->nCurrentDatabase].missing
            || recNo > wdbPtr->dbds[wdbPtr->nCurrentDatabase].lastRec - wdbPtr->dbds[wdbPtr->nCurrentDatabase].missed)
        {
            if (fgs(wdbPtr, recNo) == -1)
            {
                return -1;
            }
        }
        recNo = recNo - (wdbPtr->dbds[wdbPtr->nCurrentDatabase].firstRec - wdbPtr->dbds[wdbPtr->nCurrentDatabase].missing);
        recNo = recNo + 2;
        int index3 = 1;
        while (index3 < 32)
        {
            if (wdbPtr->header.months[index3].numRec > 0)
            {
                if (recNo >= wdbPtr->header.months[index3].firstRec + wdbPtr->header.months[index3].numRec)
                {
                    recNo = recNo + 2;
                }
                else
                {
                    break;
                }
            }
            index3++;
        }
        if (index3 == 32)
        {
            num = -1;
        }
        else if (SeekRecord(wdbPtr, recNo) == -1)
        {
            num = -1;
        }
        else if (_read(wdbPtr->nOpenFile, (void*)pRec, (uint)wdbPtr->recordLength) == -1)
        {
            num = -1;
        }
        else
        {
            wdbPtr->nMonthIndex = index3;
            SetDate(&wdbPtr->curDate, wdbPtr->dbds[wdbPtr->nCurrentDatabase].month, (short)index3, wdbPtr->dbds[wdbPtr->nCurrentDatabase].year);
            if (pRec->type == 1)
            {
                wdbPtr->curDate.Time = pRec->record.wrd.wRecordDate;
            }
            else
            {
                wdbPtr->curDate.Time = -1;
            }
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Reads the record at the current file position. Returns -2 when zero bytes come back, -1 on a
    /// read error, and 0 on success.
    /// </summary>
    internal static unsafe int ReadNextRecord(WeatherDatabase* wdbPtr, DataRecord* pRec)
    {
        int num;
        int num2 = _read(wdbPtr->nOpenFile, (void*)pRec, (uint)wdbPtr->recordLength);
        if (num2 == -1)
        {
            num = -1;
        }
        else if (num2 == 0)
        {
            num = -2;
        }
        else
        {
            // tell reports the position after the record just read, so num3 is one past that
            // record's index. This is why the upper bound below is inclusive.
            int num3 = (int)((uint)(tell(wdbPtr->nOpenFile) - 212) / (uint)wdbPtr->recordLength);
            // bKeeper is set to 1 after each successful call, so consecutive calls continue the
            // day search from the last day instead of rescanning from day 1. Any seek or
            // ReadRecord resets it.
            if ((byte)wdbPtr->bKeeper == 0)
            {
                wdbPtr->nMonthIndex = 1;
            }
            int index2;
            for (index2 = wdbPtr->nMonthIndex; index2 <= 31; index2++)
            {
                if (num3 >= wdbPtr->header.months[index2].firstRec && num3 <= wdbPtr->header.months[index2].firstRec + wdbPtr->header.months[index2].numRec)
                {
                    break;
                }
            }
            wdbPtr->nMonthIndex = index2;
            SetDate(&wdbPtr->curDate, wdbPtr->dbds[wdbPtr->nCurrentDatabase].month, (short)wdbPtr->nMonthIndex, wdbPtr->dbds[wdbPtr->nCurrentDatabase].year);
            if (pRec->type == 1)
            {
                wdbPtr->curDate.Time = pRec->record.wrd.wRecordDate;
                // A time of 1440 is stored as the end of a day and is shown as minute 0 of the
                // next day.
                if (wdbPtr->curDate.Time == 1440)
                {
                    NextDay(&wdbPtr->curDate);
                    wdbPtr->curDate.Time = 0;
                }
            }
            else
            {
                wdbPtr->curDate.Time = 0;
            }
            SplitMinutesOfDay(&wdbPtr->curDate);
            wdbPtr->bKeeper = 1;
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Copies curDate only when it is valid; otherwise only the caller's bValid flag is cleared and
    /// the rest is left as it was.
    /// </summary>
    internal static unsafe bool GetCurrentDate(WeatherDatabase* wdbPtr, DateTime* pRecDate)
    {
        bool result;
        if (wdbPtr->curDate.bValid != 0)
        {
            CopyDateTime(pRecDate, &wdbPtr->curDate);
            result = true;
        }
        else
        {
            pRecDate->bValid = 0;
            result = false;
        }
        return result;
    }

    internal static unsafe int SeekRecord(WeatherDatabase* wdbPtr, int recNo)
    {
        wdbPtr->bKeeper = 0;
        int num;
        // The offset skips the 212-byte header. For example, recordLength 88 and recNo 3 give 3 ×
        // 88 + 212 = 476.
        if (_lseek(wdbPtr->nOpenFile, recNo * wdbPtr->recordLength + 212, 0) == -1)
        {
            num = -1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// A negative fhg result is returned unchanged. Otherwise, days outside 1-31 give -1, and valid
    /// days give that day's numRec from the header, reserved slots included.
    /// </summary>
    internal static unsafe int GetDayRecordCount(WeatherDatabase* wdbPtr, int month, int day, int year)
    {
        wdbPtr->bKeeper = 0;
        int num;
        int num2 = fhg(wdbPtr, month, day, year, false);
        if (num2 < 0)
        {
            num = num2;
        }
        else if (day < 1 || day > 31)
        {
            num = -1;
        }
        else
        {
            num = wdbPtr->header.months[day].numRec;
        }
        return num;
    }

    /// <summary>
    /// The end is inclusive: start + numRec - 1. A day with no records therefore gets an end one
    /// below its start. endRecNo is left untouched on failure.
    /// </summary>
    internal static unsafe int GetDayRecordRange(WeatherDatabase* wdbPtr, DateTime* d, int* startRecNo, int* endRecNo)
    {
        wdbPtr->bKeeper = 0;
        *startRecNo = fhg(wdbPtr, d->wMonth, d->wDay, d->wYear, false);
        int num;
        if (*startRecNo < 0 || d->wDay < 1 || d->wDay > 31)
        {
            num = -1;
        }
        else
        {
            *endRecNo = *startRecNo + wdbPtr->header.months[d->wDay].numRec - 1;
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Setting i to -1 restarts the scan from index 0 after each removal, so entries are checked
    /// against the current nDatabases. The first fho failure stops the loop with -1.
    /// </summary>
    internal static unsafe int RemoveYear(WeatherDatabase* wdbPtr, int year)
    {
        int num = 0;
        for (int i = 0; i < wdbPtr->nDatabases; i++)
        {
            if (wdbPtr->dbds[i].year == year)
            {
                if (fho(wdbPtr, wdbPtr->dbds[i].month, year) == -1)
                {
                    num = -1;
                    break;
                }
                i = -1;
            }
        }
        return num;
    }

    /// <summary>
    /// Comparator over an array of RainRecord pointers, so each argument is dereferenced once.
    /// Records are ordered by year only, and equal years compare as 0.
    /// </summary>
    internal static unsafe int RainCompare(void* v1, void* v2)
    {
        int num;
        RainRecord* ptr1 = *(RainRecord**)v1;
        RainRecord* ptr2 = *(RainRecord**)v2;
        if (ptr1->year < ptr2->year)
        {
            num = -1;
        }
        else if (ptr1->year > ptr2->year)
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return num;
    }

    /// <summary>
    /// Returns -1 without doing anything when the database is not open. Otherwise it calls fik,
    /// frees the record list and clears bLookedUp.
    /// </summary>
    internal static unsafe int CloseRainDatabase(RainDatabase* rdbPtr)
    {
        int num;
        if (rdbPtr->bInDatabase == 0)
        {
            num = -1;
        }
        else
        {
            fik(rdbPtr);
            edz((Longs*)rdbPtr);
            rdbPtr->bLookedUp = 0;
            num = 0;
        }
        return num;
    }

    internal static unsafe int FreeRainDatabase(RainDatabase* rdbPtr)
    {
        edz((Longs*)rdbPtr);
        int res = 0;
        return res;
    }

    /// <summary>
    /// month may be 0-12, where index 12 holds the year total from UpdateYearRain. Negative stored
    /// values are reported as -1. Values are kept in the dbq 0 unit and multiplied by 25.4 for any
    /// other dbq.
    /// </summary>
    internal static unsafe float GetMonthRain(RainDatabase* rdbPtr, int recNo, int month)
    {
        float num;
        if (recNo < 0 || recNo >= rdbPtr->cRainLongs.nLongs || month < 0 || month > 12)
        {
            num = -1f;
        }
        else
        {
            RainRecord* ptr = (RainRecord*)eef((Pointers*)rdbPtr, recNo);
            if (ptr->rain[month] < 0.0)
            {
                num = -1f;
            }
            else if (dbq == 0)
            {
                num = ptr->rain[month];
            }
            else
            {
                num = (float)(ptr->rain[month] * 25.4);
            }
        }
        return num;
    }

    /// <summary>
    /// Adds oldRain, which may be negative, to the month of the record date in that date's year.
    /// wMonth is 1-based, so index wMonth - 1 is used. A month already marked negative is left as
    /// is and gives -1, and a sum below zero is clamped to 0.
    /// </summary>
    internal static unsafe int AddMonthRain(RainDatabase* rdbPtr, WeatherDataObject* pWDO, float oldRain)
    {
        // Only dbq 1 converts here, while GetMonthRain converts for any non-zero dbq.
        if (dbq == 1)
        {
            oldRain = (float)(oldRain / 25.4);
        }
        int res;
        int num = FindRainYear(rdbPtr, pWDO->wRecordDate.wYear);
        if (num == -1 || pWDO->wRecordDate.wMonth < 1 || pWDO->wRecordDate.wMonth > 12)
        {
            res = -1;
        }
        else
        {
            RainRecord* ptr = (RainRecord*)eef((Pointers*)rdbPtr, num);
            if (ptr->rain[pWDO->wRecordDate.wMonth - 1] < 0.0)
            {
                res = -1;
            }
            else
            {
                ptr->rain[pWDO->wRecordDate.wMonth - 1] = (float)((double)ptr->rain[pWDO->wRecordDate.wMonth - 1] + (double)oldRain);
                if (ptr->rain[pWDO->wRecordDate.wMonth - 1] < 0.0)
                {
                    ptr->rain[pWDO->wRecordDate.wMonth - 1] = 0f;
                }
                res = 0;
            }
        }
        return res;
    }

    internal static unsafe int SetMonthRain(RainDatabase* rdbPtr, int recNo, int month, float rain)
    {
        if (recNo < 0 || recNo >= rdbPtr->cRainLongs.nLongs || month < 0 || month > 12)
        {
            return -1;
        }
        RainRecord* ptr = (RainRecord*)eef((Pointers*)rdbPtr, recNo);
        // Negative values are stored unconverted so the missing marker survives and GetMonthRain
        // still reports -1.
        if (rain < 0.0)
        {
            ptr->rain[month] = rain;
        }
        else if (dbq == 0)
        {
            ptr->rain[month] = rain;
        }
        else
        {
            ptr->rain[month] = (float)(rain / 25.4);
        }
        int res = 0;
        return res;
    }

    /// <summary>
    /// Sums the twelve months into index 12. Any negative month makes the total -1. For example,
    /// eleven months of 2.0 and one of 1.5 give 23.5.
    /// </summary>
    internal static unsafe int UpdateYearRain(RainDatabase* rdbPtr, int recNo)
    {
        float num2 = 0f;
        int res;
        if (recNo < 0 || recNo >= rdbPtr->cRainLongs.nLongs)
        {
            res = -1;
        }
        else
        {
            RainRecord* ptr = (RainRecord*)eef((Pointers*)rdbPtr, recNo);
            for (int num = 0; num < 12; num++)
            {
                if (ptr->rain[num] < 0.0)
                {
                    num2 = -1f;
                    break;
                }
                num2 = (float)((double)num2 + (double)ptr->rain[num]);
            }
            ptr->rain[12] = num2;
            res = 0;
        }
        return res;
    }

    /// <summary>
    /// Linear scan that returns the index of the first record for that year, or -1 if there is
    /// none.
    /// </summary>
    internal static unsafe int FindRainYear(RainDatabase* rdbPtr, int year)
    {
        int res = -1;
        for (int num = 0; num < rdbPtr->cRainLongs.nLongs; num++)
        {
            RainRecord* ptr = (RainRecord*)eef((Pointers*)rdbPtr, num);
            if (ptr->year == year)
            {
                res = num;
                break;
            }
        }
        return res;
    }
}
