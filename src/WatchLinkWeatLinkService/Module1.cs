/*
 * Converts weather readings between packed storage forms and display units, and supplies a few
 * related helpers: ordering of PlotSpan values, readers and writers for raw structs at fixed byte
 * offsets, bit-field tests on data IDs, and derived values such as dew point and the THSW latitude
 * and elevation terms. Most converters pick a formula from a static field of the class (dbh, dbd,
 * dai, dbq or dbs), so results depend on those fields being set before the call. Invalid or absent
 * readings are carried as the sentinel -32768 on the float side and as 32767, -32768, 255 or 32768
 * on the packed side. Each to-float converter has a matching encoder that reverses the arithmetic
 * and rounds to the nearest step.
 */
using System;
using static Module1;

namespace WatchLinkWeatLinkService
{
    internal partial class Module1
    {
        /// <summary>
        /// Returns whether ps1 is at least as long a span as ps2, using the order minutes &lt;
        /// hourly &lt; (octant, quadrant) &lt; daily &lt; semiweekly &lt; weekly &lt; biweekly &lt;
        /// monthly &lt; bimonthly &lt; quarterly &lt; semiannual &lt; yearly &lt; all. For example,
        /// (weekly, daily) gives true and (daily, weekly) gives false. Octant and quadrant are
        /// unordered against each other, so each gives false against the other. A ps1 outside the
        /// listed branches, SPANall included, gives true only when it equals ps2.
        /// </summary>
        internal static bool SpanGreaterOrEqual(PlotSpan ps1, PlotSpan ps2)
        {
            bool SpanGreaterOrEqual;
            // Equality is checked first, so each later branch only has to decide the
            // strictly-greater cases.
            if (ps1 == ps2)
                SpanGreaterOrEqual = true;
            else if (ps1 <= PlotSpan.SPANhourly)
                SpanGreaterOrEqual = ps1 >= ps2;
            else if (ps1 == PlotSpan.SPANoctant || ps1 == PlotSpan.SPANquadrant)
            {
                // Octant and quadrant rank only above minutes and hourly.
                if (ps2 == PlotSpan.SPANminutes || ps2 == PlotSpan.SPANhourly)
                    SpanGreaterOrEqual = true;
                else
                    SpanGreaterOrEqual = false;
            }
            else if (ps1 == PlotSpan.SPANdaily)
            {
                // Daily ranks above the four sub-day spans and below everything else.
                switch (ps2)
                {
                    case PlotSpan.SPANminutes:
                    case PlotSpan.SPANhourly:
                    case PlotSpan.SPANoctant:
                    case PlotSpan.SPANquadrant:
                        SpanGreaterOrEqual = true;
                        break;
                    default:
                        SpanGreaterOrEqual = false;
                        break;
                }
            }
            else if (ps1 == PlotSpan.SPANsemiweekly)
            {
                switch (ps2)
                {
                    case PlotSpan.SPANminutes:
                    case PlotSpan.SPANhourly:
                    case PlotSpan.SPANoctant:
                    case PlotSpan.SPANquadrant:
                    case PlotSpan.SPANdaily:
                        SpanGreaterOrEqual = true;
                        break;
                    default:
                        SpanGreaterOrEqual = false;
                        break;
                }
            }
            else if (ps1 == PlotSpan.SPANweekly)
            {
                switch (ps2)
                {
                    case PlotSpan.SPANminutes:
                    case PlotSpan.SPANhourly:
                    case PlotSpan.SPANoctant:
                    case PlotSpan.SPANquadrant:
                    case PlotSpan.SPANdaily:
                    case PlotSpan.SPANsemiweekly:
                        SpanGreaterOrEqual = true;
                        break;
                    default:
                        SpanGreaterOrEqual = false;
                        break;
                }
            }
            else if (ps1 == PlotSpan.SPANbiweekly)
            {
                // From biweekly upward, the test names the longer spans that make the answer
                // false, and any other ps2 gives true.
                switch (ps2)
                {
                    case PlotSpan.SPANall:
                    case PlotSpan.SPANyearly:
                    case PlotSpan.SPANsemiannual:
                    case PlotSpan.SPANquarterly:
                    case PlotSpan.SPANbimonthly:
                    case PlotSpan.SPANmonthly:
                        SpanGreaterOrEqual = false;
                        break;
                    default:
                        SpanGreaterOrEqual = true;
                        break;
                }
            }
            else if (ps1 == PlotSpan.SPANmonthly)
            {
                switch (ps2)
                {
                    case PlotSpan.SPANall:
                    case PlotSpan.SPANyearly:
                    case PlotSpan.SPANsemiannual:
                    case PlotSpan.SPANquarterly:
                    case PlotSpan.SPANbimonthly:
                        SpanGreaterOrEqual = false;
                        break;
                    default:
                        SpanGreaterOrEqual = true;
                        break;
                }
            }
            else if (ps1 == PlotSpan.SPANbimonthly)
            {
                switch (ps2)
                {
                    case PlotSpan.SPANall:
                    case PlotSpan.SPANyearly:
                    case PlotSpan.SPANsemiannual:
                    case PlotSpan.SPANquarterly:
                        SpanGreaterOrEqual = false;
                        break;
                    default:
                        SpanGreaterOrEqual = true;
                        break;
                }
            }
            else if (ps1 == PlotSpan.SPANquarterly)
            {
                switch (ps2)
                {
                    case PlotSpan.SPANall:
                    case PlotSpan.SPANyearly:
                    case PlotSpan.SPANsemiannual:
                        SpanGreaterOrEqual = false;
                        break;
                    default:
                        SpanGreaterOrEqual = true;
                        break;
                }
            }
            else if (ps1 == PlotSpan.SPANsemiannual)
            {
                // Semiannual is below only yearly and all.
                if (ps2 == PlotSpan.SPANall || ps2 == PlotSpan.SPANyearly)
                    SpanGreaterOrEqual = false;
                else
                    SpanGreaterOrEqual = true;
            }
            else if (ps1 == PlotSpan.SPANyearly)
            {
                // Yearly is below only SPANall.
                if (ps2 == PlotSpan.SPANall)
                    SpanGreaterOrEqual = false;
                else
                    SpanGreaterOrEqual = true;
            }
            else
                SpanGreaterOrEqual = false;
            // Holds true or false from whichever branch matched. The final else supplies false for
            // a ps1 that no branch names.
            return SpanGreaterOrEqual;
        }

        internal static unsafe void* eyr(WeatherDataObject* @this, uint flags)
        {
            if (((int)(flags) & 1) != 0)
            {
                @delete(@this);
            }
            return @this;
        }

        /// <summary>
        /// Reads the WeatherDataID stored at byte offset 20 of the PlotVariable and passes it to
        /// fcr together with the caller's buffer and length.
        /// </summary>
        internal static unsafe sbyte* eys(PlotVariable* @this, sbyte* unitStr, int manLen)
        {
            return fcr(*(WeatherDataID*)((byte*)@this + 20), unitStr, manLen);
        }

        /// <summary>
        /// Treats the int at byte offset 16 as a DataVariable pointer and asks it for its Name
        /// string, written into nameStr.
        /// </summary>
        internal static unsafe sbyte* eyt(PlotVariable* @this, sbyte* nameStr)
        {
            return DataVariable_GetString((DataVariable*)*(int*)((byte*)@this + 16), DataVariableStrings.Name, nameStr);
        }

        /// <summary>
        /// Uses the same DataVariable pointer at offset 16 and the colour selector held as an int
        /// at offset 624.
        /// </summary>
        internal static unsafe uint eze(PlotVariable* @this)
        {
            return DataVariable_GetColor((DataVariable*)*(int*)((byte*)@this + 16), (DataVariableColors)(*(int*)((byte*)@this + 624)));
        }

        /// <summary>
        /// Runs the PlotVariable routine eyq on the SumVariable, treating it as a PlotVariable at
        /// the same address.
        /// </summary>
        internal static unsafe void ezh(SumVariable* @this)
        {
            eyq((PlotVariable*)(@this));
        }

        /// <summary>
        /// Fetches the value for record recNo into *val and an offset into *minDiff. It returns 0
        /// on success and -1 for an unsupported data ID; the shared eyw path returns its own
        /// result.
        /// </summary>
        internal static unsafe int ezi(SumVariable* @this, float* val, int recNo, int* minDiff)
        {
            int ezi;
            // When the byte flag at offset 96 is zero, every data ID uses the generic PlotVariable
            // lookup.
            if (*(sbyte*)((byte*)@this + 96) == 0)
                ezi = eyw((PlotVariable*)(@this), val, recNo, minDiff);
            else
            {
                // The data ID is read from offset 36. Only some IDs are served from the
                // SumVariable's own array, and the others go to eyw.
                switch ((WeatherDataID)(*(int*)((byte*)@this + 36)))
                {
                    case WeatherDataID.WEATHER_ID_OUTSIDE_TEMP_CODE:
                    case WeatherDataID.WEATHER_ID_INSIDE_TEMP_CODE:
                    case WeatherDataID.WEATHER_ID_OUTSIDE_HUM_CODE:
                    case WeatherDataID.WEATHER_ID_INSIDE_HUM_CODE:
                    case WeatherDataID.WEATHER_ID_WIND_SPEED_CODE:
                    case WeatherDataID.WEATHER_ID_WIND_DIR_CODE:
                        ezi = eyw((PlotVariable*)(@this), val, recNo, minDiff);
                        break;
                    // Rain, rain rate, gust, heat index and wind chill come from a float array
                    // starting at offset 644, one 4-byte slot per record. recNo 3 reads offset 656
                    // and sets minDiff to 4320. No bounds check is made on recNo here.
                    case WeatherDataID.WEATHER_ID_RAIN_CODE:
                    case WeatherDataID.WEATHER_ID_RAIN_RATE_CODE:
                    case WeatherDataID.WEATHER_ID_WIND_GUST_SPEED_CODE:
                    case WeatherDataID.WEATHER_ID_HEAT_INDEX_CODE:
                    case WeatherDataID.WEATHER_ID_WIND_CHILL_CODE:
                        *val = *(float*)((byte*)@this + 644 + recNo * 4);
                        *minDiff = recNo * 1440;
                        ezi = 0;
                        break;
                    case WeatherDataID.WEATHER_ID_CORRECTED_BAR_CODE:
                        ezi = eyw((PlotVariable*)(@this), val, recNo, minDiff);
                        break;
                    // IDs outside both lists give -1, and val and minDiff are not written.
                    default:
                        ezi = -1;
                        break;
                }
            }
            return ezi;
        }

        internal static unsafe void ezo(HiLowVariable* @this)
        {
            eyq((PlotVariable*)(@this));
        }

        /// <summary>
        /// Same contract as ezi for HiLowVariable, with the enable flag at offset 652 and the float
        /// array at offset 656.
        /// </summary>
        internal static unsafe int ezr(HiLowVariable* @this, float* val, int recNo, int* minDiff)
        {
            int ezr;
            // A zero flag sends every ID through the generic eyw lookup.
            if (*((byte*)@this + 652) == 0)
                ezr = eyw((PlotVariable*)(@this), val, recNo, minDiff);
            else
            {
                switch ((WeatherDataID)(*(int*)((byte*)@this + 36)))
                {
                    // minDiff gets an extra 720 on top of recNo * 1440, so recNo 2 yields 3600.
                    case WeatherDataID.WEATHER_ID_RAIN_CODE:
                    case WeatherDataID.WEATHER_ID_RAIN_RATE_CODE:
                    case WeatherDataID.WEATHER_ID_WIND_GUST_SPEED_CODE:
                    case WeatherDataID.WEATHER_ID_HEAT_INDEX_CODE:
                    case WeatherDataID.WEATHER_ID_WIND_CHILL_CODE:
                        *val = *(float*)((byte*)@this + 656 + recNo * 4);
                        *minDiff = recNo * 1440 + 720;
                        // A stored -32768 sentinel turns into a -1 result, although *val has
                        // already been written with it.
                        ezr = (*val == -32768.0) ? -1 : 0;
                        break;
                    default:
                        // Any other ID gives -1 without touching the outputs.
                        ezr = -1;
                        break;
                }
            }
            return ezr;
        }

        /// <summary>
        /// Stores the requested span at offset 644, but never one shorter than monthly. Weekly
        /// becomes monthly, while quarterly is kept as is.
        /// </summary>
        internal static unsafe void ezv(HiLowVariable* @this, PlotSpan _promoteSpan)
        {
            if (SpanGreaterOrEqual(_promoteSpan, PlotSpan.SPANmonthly))
                *(int*)((byte*)@this + 644) = (int)(_promoteSpan);
            else
                *(int*)((byte*)@this + 644) = (int)PlotSpan.SPANmonthly;
        }

        internal static void ezy()
        {
        }

        internal static void fac()
        {
        }

        internal static void fad()
        {
        }

        /// <summary>
        /// Stores +60 at offset 1344 for a positive toGMT. Zero and negative values both store -60.
        /// </summary>
        internal static unsafe void faf(DaylightSavingsCalc* @this, int toGMT)
        {
            if (toGMT > 0)
                *(int*)((byte*)@this + 1344) = 60;
            else
                *(int*)((byte*)@this + 1344) = -60;
        }

        /// <summary>
        /// Returns -1 for years before 2000. Otherwise it returns (d + d/4) mod 7 where d = year -
        /// 2000, so the value moves on by one each year plus one more every fourth year. For
        /// example, 2024 gives d = 24, d/4 = 6, and 30 mod 7 = 2.
        /// </summary>
        internal static unsafe int fai(DaylightSavingsCalc* @this, int year)
        {
            int fai;
            if (year < 2000)
                fai = -1;
            else
            {
                // Integer division, so 2001 through 2003 add nothing and 2004 adds 1.
                var _num = (year - 2000) / 4;
                var _mod = (year - 2000 + _num) % 7;
                fai = _mod;
            }
            return fai;
        }

        /// <summary>
        /// Caches latitude-dependent factors in static fields. sinDecl and cosDecl must already
        /// hold their values, because they are multiplied in here.
        /// </summary>
        internal static void THSWIlattitudeTasks(double latitude)
        {
            // Degrees to radians, as Math.Sin and Math.Cos require.
            double cs = latitude * Math.PI / 180.0;
            sinLat = (float)(Math.Sin(cs));
            sinLatDecl = (float)(sinDecl * sinLat);
            cosLat = (float)(Math.Cos(cs));
            cosLatDecl = (float)(cosDecl * cosLat);
            // The sign is dropped only after the sine and cosine are taken, so a southern latitude
            // still changes sinLat but not latitudeTerm.
            if (latitude < 0)
                latitude = -latitude;
            // Falls linearly with distance from the equator. Latitude 40 or -40 gives 0.5 - 0.172
            // = 0.328.
            latitudeTerm = (float)(0.5 - 0.0043 * latitude);
        }

        /// <summary>
        /// Caches an exponential elevation factor. Elevation 0 gives -0.62, and 1000 gives about
        /// -0.62 * 0.9676 = -0.600.
        /// </summary>
        internal static void THSWIElevationTasks(int elevation)
        {
            elevationTerm = (float)(-0.62 * Math.Exp(-3.29184e-05 * elevation));
        }

        /// <summary>
        /// Tests the 5-bit field in bits 10 to 14 of the first int of the ID. It is true for field
        /// values 0 through 3, so a raw value of 3072 (field 3) passes.
        /// </summary>
        internal static unsafe Boolean fal(WeatherDataIDTag* id)
        {
            Boolean fal;
            if ((*(int*)id >> 10 & 31) == 0 || (*(int*)id >> 10 & 31) == 1 || (*(int*)id >> 10 & 31) == 2 || (*(int*)id >> 10 & 31) == 3)
            {
                fal = true;
            }
            else
                fal = false;
            return fal;
        }

        /// <summary>
        /// Same 5-bit field as fal, true for values 4 through 9. The two tests do not overlap.
        /// </summary>
        internal static unsafe Boolean fam(WeatherDataIDTag* id)
        {
            Boolean fam;
            if ((*(int*)id >> 10 & 31) == 4 || (*(int*)id >> 10 & 31) == 5 || (*(int*)id >> 10 & 31) == 6 || (*(int*)id >> 10 & 31) == 7 || (*(int*)id >> 10 & 31) == 8 || (*(int*)id >> 10 & 31) == 9)
                fam = true;
            else
                fam = false;
            return fam;
        }

        /// <summary>
        /// Returns false for any id. The argument is not read.
        /// </summary>
        internal static unsafe Boolean fan(WeatherDataIDTag* id)
        {
            Boolean fan;
            fan = false;
            return fan;
        }

        /// <summary>
        /// True when the bits 10 to 14 field is 1 or 9, which means one value from each of the fal
        /// and fam ranges.
        /// </summary>
        internal static unsafe Boolean fao(WeatherDataIDTag* id)
        {
            Boolean fao;
            if ((*(int*)id >> 10 & 31) == 1 || (*(int*)id >> 10 & 31) == 9)
            {
                fao = true;
            }
            else
                fao = false;
            return fao;
        }

        /// <summary>
        /// True for field values 2 and 3, a subset of what fal accepts.
        /// </summary>
        internal static unsafe Boolean fap(WeatherDataIDTag* id)
        {
            Boolean fap;
            if ((*(int*)id >> 10 & 31) == 2 || (*(int*)id >> 10 & 31) == 3)
                fap = true;
            else
                fap = false;
            return fap;
        }

        /// <summary>
        /// Unlike the tests above, this one reads the 5-bit field in bits 5 to 9, true for 5 or 6.
        /// </summary>
        internal static unsafe Boolean faq(WeatherDataIDTag* id)
        {
            Boolean faq;
            if ((*(int*)id >> 5 & 31) == 5 || (*(int*)id >> 5 & 31) == 6)
                faq = true;
            else
                faq = false;
            return faq;
        }

        /// <summary>
        /// The record type is a single byte at offset 28, widened to short.
        /// </summary>
        internal static unsafe short fas(DataRecordObject* _DataRecordObject)
        {
            short fas = (short)(*((byte*)_DataRecordObject + 28));
            return fas;
        }

        /// <summary>
        /// Writes the record type only when it is 0 to 3 and reports whether it was written.
        /// Out-of-range values leave the byte unchanged and return false.
        /// </summary>
        internal static unsafe Boolean fat(DataRecordObject* _DataRecordObject, short recordTypeValue)
        {
            Boolean fat;
            if (recordTypeValue >= 0 && recordTypeValue <= 3)
            {
                *(sbyte*)((byte*)_DataRecordObject + 28) = (sbyte)recordTypeValue;
                fat = true;
            }
            else
                fat = false;
            return fat;
        }

        /// <summary>
        /// Sets the static dbl to 1 or 0 from the flag.
        /// </summary>
        internal static void fba(Boolean useTenths)
        {
            if (useTenths)
                dbl = 1;
            else
                dbl = 0;
        }

        /// <summary>
        /// Decodes a value packed in thousandths. 32767 and anything below 16000 are treated as
        /// invalid. Without standardUnits, dbh picks the factor: 29921 becomes 29.921 by default,
        /// 760.0 when dbh is 1, and about 1013.2 when dbh is 2 or 3.
        /// </summary>
        internal static float fbc(short value, Boolean standardUnits)
        {
            float fbc;
            // The lower bound of 16000 also rejects every negative short.
            if (value == 32767 || value < 16000)
                fbc = -32768f;
            else
            {
                if (standardUnits)
                {
                    fbc = (float)(value / 1000.0);
                }
                else
                {
                    // Each factor folds the /1000 into a single multiplier, for example 0.0254 =
                    // 25.4 / 1000.
                    switch (dbh)
                    {
                        case 1:
                            fbc = (float)(value * 0.0254);
                            break;
                        case 2:
                        case 3:
                            fbc = (float)(value * 0.033864);
                            break;
                        default:
                            fbc = (float)(value / 1000.0);
                            break;
                    }
                }
            }
            return fbc;
        }

        /// <summary>
        /// Float-to-float variant of the same dbh choice, with no /1000 step. The input is already
        /// in whole units, so 29.921 becomes 760.0 when dbh is 1.
        /// </summary>
        internal static float fbc(float value)
        {
            float fbc;
            if (value == 32767.0)
                fbc = -32768f;
            else
            {
                switch (dbh)
                {
                    case 1:
                        fbc = (float)(value * 25.4);
                        break;
                    case 2:
                    case 3:
                        fbc = (float)(value * 33.864);
                        break;
                    default:
                        fbc = value;
                        break;
                }
            }
            return fbc;
        }

        /// <summary>
        /// Reverse of fbc(short, bool): converts back to thousandths and rounds half up. For
        /// example, 760.0 with dbh 1 gives 760 / 25.4 * 1000 = 29921.3, which rounds to 29921.
        /// </summary>
        internal static short fbd(float value, Boolean standardUnits)
        {
            float scaled;
            short fbd;
            if (value == 32767.0 || value == -32768.0)
            {
                fbd = -32768;
            }
            else
            {
                if (standardUnits)
                    scaled = (float)(value * 1000.0);
                else
                {
                    switch (dbh)
                    {
                        case 1:
                            scaled = (float)(value / 25.4 * 1000.0);
                            break;
                        case 2:
                        case 3:
                            scaled = (float)(value / 33.8639 * 1000.0);
                            break;
                        default:
                            scaled = (float)(value * 1000.0);
                            break;
                    }
                }
                // Scaled results that are negative or exceed the short range map to the sentinel
                // instead of wrapping.
                if (scaled < 0.0 || scaled > 32767.0)
                    fbd = -32768;
                else
                    fbd = (short)(int)(scaled + 0.5);
            }
            return fbd;
        }

        /// <summary>
        /// Decodes a short held in tenths. With dbd 1 and non-standard units it also applies (x -
        /// 320) * 5 / 90, which is the F-to-C formula in tenths. 725 gives 22.5 on that path and
        /// 72.5 otherwise.
        /// </summary>
        internal static float fbe(short value, Boolean standardUnits)
        {
            float fbe;
            if (value == 32767 || value == -32768)
            {
                fbe = -32768f;
            }
            else
            {
                // standardUnits forces the plain tenths path whatever dbd holds.
                if (!standardUnits && dbd == 1)
                {
                    fbe = (float)((value - 320) * 5.0 / 90.0);
                }
                else
                    fbe = (float)(value / 10.0);
            }
            return fbe;
        }

        /// <summary>
        /// Float form of fbe: dbd 1 applies (x - 32) * 5 / 9, so 72.5 becomes 22.5. Other dbd
        /// values return the input unchanged.
        /// </summary>
        internal static float fbe(float value)
        {
            float fbe;
            if (value == 32767.0 || value == -32768.0)
            {
                fbe = -32768f;
            }
            else
            {
                if (dbd == 1)
                {
                    fbe = (float)((value - 32.0) * 5.0 / 9.0);
                }
                else
                {
                    fbe = value;
                }
            }
            return fbe;
        }

        /// <summary>
        /// Decodes a byte stored with an offset of 90, with 255 reserved as the sentinel. Byte 162
        /// gives 72, or about 22.2 when dbd is 1 and units are not standard.
        /// </summary>
        internal static float fbf(byte value, Boolean standardUnits)
        {
            float fbf;
            float t;
            if (value == 255)
                fbf = -32768f;
            else
            {
                // Removing the offset lets the byte reach values from -90 up to 164.
                t = value - 90;
                if (standardUnits)
                    fbf = t;
                else
                {
                    if (dbd == 1)
                        fbf = (float)((t - 32.0) * 5.0 / 9.0);
                    else
                        fbf = t;
                }
            }
            return fbf;
        }

        /// <summary>
        /// Only the 5/9 factor is applied, with no 32 offset, so 18 becomes 10 when dbd is 1.
        /// </summary>
        internal static float fbg(float value)
        {
            float fbg;
            if (value == 32767.0 || value == -32768.0)
            {
                fbg = -32768f;
            }
            else
            {
                if (dbd == 1)
                {
                    fbg = (float)(value * 5.0 / 9.0);
                }
                else
                    fbg = value;
            }
            return fbg;
        }

        /// <summary>
        /// Reverse of fbe(short, bool): converts to tenths, first applying x * 1.8 + 32 when dbd is
        /// 1 and units are not standard. 22.5 gives (40.5 + 32) * 10 = 725.
        /// </summary>
        internal static short fbh(float value, Boolean standardUnits)
        {
            float t;
            short fbh;
            if (value == 32767.0 || value == -32768.0)
                fbh = -32768;
            else
            {
                if (!standardUnits && dbd == 1)
                    t = (float)((value * 1.8 + 32.0) * 10.0);
                else
                    t = (float)(value * 10.0);
                // Rounds half away from zero, so -3.26 in standard units gives -32.6 - 0.5 =
                // -33.1, which truncates to -33.
                if (t > 0.0)
                {
                    fbh = (short)(int)(t + 0.5);
                }
                else
                {
                    fbh = (short)(int)(t - 0.5);
                }
            }
            return fbh;
        }

        /// <summary>
        /// Reverse of fbf: rounds half away from zero, adds the 90 offset, and returns 255 when the
        /// result falls outside 0 to 255. For example, 22.2 with dbd 1 gives 71.96, which rounds to
        /// 72 and is stored as 162.
        /// </summary>
        internal static byte fbi(float value, Boolean standardUnits)
        {
            float t;
            short offsetValue;
            byte fbi;
            if (value == 32767.0 || value == -32768.0)
                fbi = 255;
            else
            {
                if (standardUnits)
                    t = value;
                else if (dbd == 1)
                    t = (float)(value * 1.8 + 32.0);
                else
                    t = value;
                if (t > 0.0)
                    t = (float)(t + 0.5);
                else
                    t = (float)(t - 0.5);
                // A reading of -100 becomes -10 after the offset, and the range check below turns
                // that into 255.
                offsetValue = (short)((int)t + 90);
                if (offsetValue < 0 || offsetValue > 255)
                    fbi = 255;
                else
                    fbi = (byte)offsetValue;
            }
            return fbi;
        }

        /// <summary>
        /// Tenths to float. Only -32768 is treated as the sentinel here, so 32767 decodes to
        /// 3276.7.
        /// </summary>
        internal static float fbj(short value)
        {
            float fbj;
            if (value == -32768)
                fbj = -32768f;
            else
                fbj = (float)(value / 10.0);
            return fbj;
        }

        /// <summary>
        /// Byte to float, with 255 as the sentinel and no scaling.
        /// </summary>
        internal static float fbk(byte value)
        {
            float fbk;
            if (value == 255)
                fbk = -32768f;
            else
                fbk = value;
            return fbk;
        }

        /// <summary>
        /// Accepts 0 to 100 and stores it in tenths, rounded half up. 55.55 becomes 556, and
        /// anything outside the range becomes -32768.
        /// </summary>
        internal static short fbl(float value)
        {
            short fbl;
            if (value == -32768.0 || value < 0.0 || value > 100.0)
                fbl = -32768;
            else
                fbl = (short)(int)(value * 10.0 + 0.5);
            return fbl;
        }

        /// <summary>
        /// Same 0 to 100 range as fbl, but rounded to a whole byte, so 55.5 becomes 56. Out of
        /// range gives 255.
        /// </summary>
        internal static byte fbm(float value)
        {
            byte fbm;
            if (value == -32768.0 || value < 0.0 || value > 100.0)
                fbm = 255;
            else
                fbm = (byte)((uint)(value + 0.5) & 255u);
            return fbm;
        }

        /// <summary>
        /// When dbd is 1 this is the inverse of fbe(float), applying x * 1.8 + 32 so that 22.5
        /// becomes 72.5. The sentinel is not checked for.
        /// </summary>
        internal static float fbn(float value)
        {
            float fbn;
            if (dbd == 1)
            {
                fbn = (float)(value * 1.8 + 32.0);
            }
            else
            {
                fbn = value;
            }
            return fbn;
        }

        /// <summary>
        /// Adjusts sMoist for the temperature sTemp. A sentinel moisture returns the sentinel. A
        /// sentinel temperature, or a temperature of exactly 75, returns the moisture unchanged.
        /// Otherwise the result is clamped to 0 to 200.
        /// </summary>
        internal static float fbo(float sMoist, float sTemp)
        {
            double poly;
            double power;
            float fbo;
            if (sMoist == 32767.0 || sMoist == -32768.0)
            {
                fbo = -32768f;
            }
            else
            {
                // At 75 the factor (175 - sTemp) / 100 equals 1, but the polynomial steps would
                // still alter the value. This branch skips them entirely, so input passes through
                // at that temperature.
                if (sTemp != 75.0)
                {
                    if (sTemp == 32767.0 || sTemp == -32768.0)
                    {
                        fbo = sMoist;
                    }
                    else
                    {
                        // Clamping keeps the factor between 0.25 (at 150) and 1.75 (at 0). For
                        // example, -10 is treated as 0.
                        if (sTemp < 0.0)
                            sTemp = 0;
                        else if (sTemp > 150.0)
                            sTemp = 150;
                        // Builds a fourth-degree polynomial in sMoist by keeping a running power
                        // and adding one term per step. This avoids calling Math.Pow.
                        power = sMoist;
                        poly = 0.192039445899 * sMoist - 0.447488004379;
                        power *= sMoist;
                        poly += -0.000420779444 * power;
                        power *= sMoist;
                        poly += 1.161958e-06 * power;
                        power *= sMoist;
                        poly += -1.65e-9 * power;
                        // Scales the polynomial linearly with temperature. At 95 the factor is
                        // 0.8.
                        double t = (175.0 - sTemp) / 100.0;
                        poly *= t;
                        // The scaled polynomial goes through a quadratic, and the result is then
                        // clamped to 0 to 200.
                        sMoist = (float)((0.068 * poly + 5.2225) * poly + 2.3758);
                        if (sMoist < 0.0)
                            sMoist = 0;
                        else if (sMoist > 200.0)
                            sMoist = 200;
                        fbo = sMoist;
                    }
                }
                else
                    fbo = sMoist;
            }
            return fbo;
        }

        /// <summary>
        /// Byte in tenths to float, with 255 as the sentinel. 123 becomes 12.3.
        /// </summary>
        internal static float fbp(byte value)
        {
            float fbp;
            if (value == 255)
                fbp = -32768f;
            else
                fbp = (float)(value / 10.0);
            return fbp;
        }

        /// <summary>
        /// Reverse of fbp for 0 to 16: 12.3 gives 123.5, which truncates to 123. Out of range or
        /// sentinel input gives 255.
        /// </summary>
        internal static byte fbq(float value)
        {
            byte fbq;
            if (value == -32768.0 || value < 0.0 || value > 16.0)
                fbq = 255;
            else
                fbq = (byte)((uint)(value * 10.0 + 0.5) & 255u);
            return fbq;
        }

        /// <summary>
        /// Returns the elevation unchanged when units are standard or dbs is non-zero. Otherwise it
        /// divides by 0.3048 and rounds half away from zero, so 100 becomes 328 and -100 becomes
        /// -328.
        /// </summary>
        internal static short fbr(short elevation, Boolean standardUnits)
        {
            short fbr;
            if (standardUnits)
                fbr = elevation;
            else
            {
                // Negating, flooring and negating back makes negative values round symmetrically
                // with positive ones.
                if (dbs == 0)
                {
                    if (elevation < 0)
                        elevation = (short)(int)(-Math.Floor(-elevation / 0.3048 + 0.5));
                    else
                        elevation = (short)(int)Math.Floor(elevation / 0.3048 + 0.5);
                }
                fbr = elevation;
            }
            return fbr;
        }

        /// <summary>
        /// Reverse direction of fbr: multiplies by 0.3048 under the same conditions, so 328 gives
        /// 99.97, which rounds to 100.
        /// </summary>
        internal static short fbs(short elevation, Boolean standardUnits)
        {
            short fbs;
            if (standardUnits)
                fbs = elevation;
            else
            {
                if (dbs == 0)
                {
                    if (elevation < 0)
                        elevation = (short)(int)(-Math.Floor(-elevation * 0.3048 + 0.5));
                    else
                        elevation = (short)(int)Math.Floor(elevation * 0.3048 + 0.5);
                }
                fbs = elevation;
            }
            return fbs;
        }

        /// <summary>
        /// Decodes a short in tenths, with dai choosing the output factor. 150 gives 15.0 by
        /// default, about 13.04 when dai is 1, 24.14 when dai is 2, and 6.7056 when dai is 3.
        /// </summary>
        internal static float fbt(short value, Boolean standardUnits)
        {
            float fbt;
            if (value == -32768)
                fbt = -32768f;
            else if (standardUnits)
                fbt = (float)(value / 10.0);
            else
            {
                // Each factor includes the /10, for example 0.1609344 = 1.609344 / 10.
                switch (dai)
                {
                    case 1:
                        fbt = (float)(value / 11.5);
                        break;
                    case 2:
                        fbt = (float)(value * 0.1609344);
                        break;
                    case 3:
                        fbt = (float)(value * 0.044704);
                        break;
                    default:
                        fbt = (float)(value / 10.0);
                        break;
                }
            }
            return fbt;
        }

        /// <summary>
        /// Whole-unit byte form of fbt, with 255 as the sentinel. The factors equal fbt's
        /// multiplied by 10, so 20 gives about 32.19 when dai is 2.
        /// </summary>
        internal static float fbu(byte value, Boolean standardUnits)
        {
            float fbu;
            if (value == 255)
            {
                fbu = -32768f;
            }
            else if (standardUnits)
            {
                fbu = value;
            }
            else
            {
                switch (dai)
                {
                    case 1:
                        fbu = (float)(value / 1.15);
                        break;
                    case 2:
                        fbu = (float)(value * 1.609344);
                        break;
                    case 3:
                        fbu = (float)(value * 0.44704);
                        break;
                    default:
                        fbu = value;
                        break;
                }
            }
            return fbu;
        }

        /// <summary>
        /// Float form with the same factors as fbu, and only -32768 treated as the sentinel.
        /// </summary>
        internal static float fbt(float value)
        {
            float fbt;
            if (value == -32768.0)
            {
                fbt = -32768f;
            }
            else
            {
                switch (dai)
                {
                    case 1:
                        fbt = (float)(value / 1.15);
                        break;
                    case 2:
                        fbt = (float)(value * 1.609344);
                        break;
                    case 3:
                        fbt = (float)(value * 0.44704);
                        break;
                    default:
                        fbt = value;
                        break;
                }
            }
            return fbt;
        }

        /// <summary>
        /// Reverse of fbt(short, bool): encodes into tenths and rounds half up. Negative input
        /// gives -32768, so the float sentinel also ends up as -32768.
        /// </summary>
        internal static short fbv(float value, Boolean standardUnits)
        {
            float r;
            short fbv;
            if (value < 0.0)
            {
                fbv = -32768;
            }
            else
            {
                if (standardUnits)
                    r = (float)(value * 10.0);
                else
                {
                    // The dai 1 branch multiplies by 11.51 while fbt divides by 11.5, so a round
                    // trip can differ slightly. For example, 13.04 gives 150.09, which rounds to
                    // 150.
                    if (dai == 1)
                        r = (float)(value * 11.51);
                    else if (dai == 2)
                        r = (float)(value / 0.1609344);
                    else if (dai == 3)
                        r = (float)(value / 0.044704);
                    else
                        r = (float)(value * 10.0);
                }
                fbv = (short)(int)(r + 0.5);
            }
            return fbv;
        }

        /// <summary>
        /// Reverse of fbu: negative input gives 0 rather than a sentinel, and results above 255 are
        /// capped at 255.
        /// </summary>
        internal static byte fbw(float value, Boolean standardUnits)
        {
            float r;
            byte fbw;
            if (value < 0.0)
            {
                fbw = 0;
            }
            else
            {
                if (standardUnits)
                    r = value;
                else
                {
                    if (dai == 1)
                        r = (float)(value * 1.151);
                    else if (dai == 2)
                        r = (float)(value / 1.609344);
                    else if (dai == 3)
                        r = (float)(value / 0.44704);
                    else
                        r = value;
                }
                // The cap applies before rounding, so 255.4 stays 255 and does not reach the mask.
                if (r > 255.0)
                {
                    fbw = 255;
                }
                else
                {
                    fbw = (byte)((uint)(r + 0.5) & 255u);
                }
            }
            return fbw;
        }

        /// <summary>
        /// Turns a click count into a rain amount, with type choosing the click size: 0.1 for type
        /// 0, 0.01 for types 1 and 4, 0.2 for types 2 and 5, and 1 for type 3. Types 0 and 1 scale
        /// by 25.4 when dbq is 1 and units are not standard. Types 2, 3 and 5 divide by 25.4 on the
        /// other path. For example, 50 clicks of type 1 give 0.5, or 12.7 when dbq is 1.
        /// </summary>
        internal static float fbx(ushort rainClicks, sbyte type, Boolean standardUnits)
        {
            // Pre-set to the sentinel, so a type outside the switch, such as 6, returns -32768.
            float result = -32768f;

            float fbx;
            if (rainClicks == 32768)
            {
                fbx = -32768f;
            }
            else
            {
                // The four groups are opposites: for types 2, 3 and 5, dbq 1 returns the raw
                // scaled value, while the other path applies the 25.4 divisor.
                switch (type)
                {
                    case (sbyte)(0):
                        if (!standardUnits && dbq == 1)
                            result = (float)(rainClicks * 0.1 * 25.4);
                        else
                            result = (float)(rainClicks * 0.1);
                        break;
                    case (sbyte)(1):
                    case (sbyte)(4):
                        if (!standardUnits && dbq == 1)
                            result = (float)(rainClicks * 0.01 * 25.4);
                        else
                            result = (float)(rainClicks * 0.01);
                        break;
                    case (sbyte)(2):
                    case (sbyte)(5):
                        if (!standardUnits && dbq == 1)
                            result = (float)(rainClicks * 0.2);
                        else
                            result = (float)(rainClicks * 0.2 / 25.4);
                        break;
                    case (sbyte)(3):
                        if (!standardUnits && dbq == 1)
                            result = rainClicks;
                        else
                            result = (float)(rainClicks / 25.4);
                        break;
                }
                fbx = result;
            }
            return fbx;
        }

        /// <summary>
        /// Unpacks a rain code whose low 12 bits are the click count and whose top 4 bits are the
        /// type. 4146 gives 50 clicks of type 1. 32768 is the sentinel.
        /// </summary>
        internal static float fby(ushort rainCode, Boolean standardUnits)
        {
            short type;
            float fby;

            if (rainCode == 32768)
            {
                fby = -32768f;
            }
            else
            {
                // The mask 4095 limits a code to 4095 clicks, and shifting the 61440 mask right by
                // 12 gives a type from 0 to 15.
                ushort rainClicks = (ushort)(rainCode & 4095);
                type = (short)((rainCode & 61440) >> 12);
                fby = fbx(rainClicks, (sbyte)type, standardUnits);
            }
            return fby;
        }

        /// <summary>
        /// Float rain conversion: dbq 1 multiplies by 25.4, other values pass through, and the
        /// sentinel is kept.
        /// </summary>
        internal static float fby(float value)
        {
            float fby;
            if (value == -32768.0)
            {
                fby = -32768f;
            }
            else if (dbq == 1)
            {
                fby = (float)(value * 25.4);
            }
            else
                fby = value;
            return fby;
        }

        /// <summary>
        /// Returns only the type nibble of a rain code. The sentinel code maps to type 0.
        /// </summary>
        internal static sbyte fbz(ushort rainCode)
        {
            sbyte fbz;
            if (rainCode == 32768)
            {
                fbz = 0;
            }
            else
            {
                fbz = (sbyte)((rainCode & 61440) >> 12);
            }
            return fbz;
        }

        /// <summary>
        /// Float conversion identical to fby(float): multiplies by 25.4 when dbq is 1.
        /// </summary>
        internal static float fca(float value)
        {
            float fca;
            if (value == -32768.0)
            {
                fca = -32768f;
            }
            else if (dbq == 1)
            {
                fca = (float)(value * 25.4);
            }
            else
                fca = value;
            return fca;
        }

        /// <summary>
        /// Reverse of fbx: brings the amount back to the unit the click size is defined in, then
        /// divides by the click size and rounds half up. 12.7 with dbq 1 and type 1 gives 0.5,
        /// which is 50 clicks.
        /// </summary>
        internal static ushort fcb(float rain, sbyte type)
        {
            float converted;
            // A type outside the switch leaves clicks at 0.
            int clicks = 0;

            switch (type)
            {
                case (sbyte)(0):
                    if (dbq == 1)
                        converted = (float)(rain / 25.4);
                    else
                        converted = rain;
                    clicks = (int)(converted / 0.1 + 0.5);
                    break;
                case (sbyte)(1):
                case (sbyte)(4):
                    if (dbq == 1)
                        converted = (float)(rain / 25.4);
                    else
                        converted = rain;
                    clicks = (int)(converted / 0.01 + 0.5);
                    break;
                case (sbyte)(2):
                case (sbyte)(5):
                    if (dbq == 1)
                        converted = rain;
                    else
                        converted = (float)(rain * 25.4);
                    clicks = (int)(converted / 0.2 + 0.5);
                    break;
                case (sbyte)(3):
                    if (dbq == 1)
                        converted = rain;
                    else
                        converted = (float)(rain * 25.4);
                    clicks = (int)(converted + 0.5);
                    break;
            }
            // The count is cast to ushort without masking to 12 bits, so it must stay below 4096
            // if it is later packed with a type.
            ushort fcb = (ushort)(clicks);
            return fcb;
        }

        /// <summary>
        /// Encodes a float rain amount as a full rain code. dbq 0 selects type 1 and any other dbq
        /// selects type 2, and the sentinel maps to 32768.
        /// </summary>
        internal static ushort fcc(float value)
        {
            ushort fcc;
            if (value == -32768.0)
            {
                fcc = 32768;
            }
            else
            {
                uint type;
                // This choice feeds both fcb and the type nibble, so the clicks and the recorded
                // type always agree.
                if (dbq == 0)
                    type = 1;
                else
                    type = 2;
                uint clicks = fcb(value, (sbyte)type);
                // Places the type in bits 12 to 15 above the clicks. 50 clicks of type 1 give
                // 4146, which fby decodes back to 50 and 1.
                fcc = (ushort)(clicks + (type << 12));
            }
            return fcc;
        }

        /// <summary>
        /// Packs an existing click count and type, with no unit conversion. Counts outside 0 to
        /// 4095 or types outside 0 to 6 give 32768.
        /// </summary>
        internal static ushort fcc(short rain, sbyte type)
        {
            ushort fcc;
            // The 4095 limit keeps the count inside the low 12 bits, so it cannot overlap the type
            // nibble.
            if (rain == -32768 || rain < 0 || rain > 4095 || type < 0 || type > 6)
            {
                fcc = 32768;
            }
            else
            {
                // OR is enough here because the range check has already made the two bit fields
                // disjoint.
                fcc = (ushort)((uint)rain | (uint)(ushort)type << 12);
            }
            return fcc;
        }

        /// <summary>
        /// Decodes a rain rate whose step depends on type: 0.1 for type 0, 0.2 for types 2 and 5, 1
        /// for type 3, 0.1 for type 6, and 0.01 for anything else. With dbq 1 and non-standard
        /// units each step is in the other unit, for example 0.2 directly for type 2, and otherwise
        /// the result is 0.2 / 25.4, which is about 0.007874.
        /// </summary>
        internal static float fca(short rate, sbyte type, Boolean standardUnits)
        {
            float converted;
            float fca;
            if (rate == -32768)
            {
                fca = -32768f;
            }
            else
            {
                // Type 1 has no case of its own and falls into the default 0.01 step, together
                // with type 4 and any unexpected type.
                switch (type)
                {
                    case (sbyte)(0):
                        if (!standardUnits && dbq == 1)
                            converted = (float)(rate * 2.54);
                        else
                            converted = (float)(rate * 0.1);
                        break;
                    case (sbyte)(2):
                    case (sbyte)(5):
                        if (!standardUnits && dbq == 1)
                            converted = (float)(rate * 0.2);
                        else
                            converted = (float)(rate * 0.007874015748031498);
                        break;
                    case (sbyte)(3):
                        if (!standardUnits && dbq == 1)
                            converted = rate;
                        else
                            converted = (float)(rate / 25.4);
                        break;
                    case (sbyte)(6):
                        if (!standardUnits && dbq == 1)
                            converted = (float)(rate * 0.1);
                        else
                            converted = (float)(rate * 0.003937007874015749);
                        break;
                    default:
                        if (!standardUnits && dbq == 1)
                            converted = (float)(rate * 0.254);
                        else
                            converted = (float)(rate * 0.01);
                        break;
                }
                fca = converted;
            }
            return fca;
        }

        /// <summary>
        /// Reverse of fca(short, sbyte, bool): divides by the same step for the type and dbq, then
        /// rounds half up. For example, 0.5 with dbq 0 and the default type gives 50.
        /// </summary>
        internal static short fcd(float rate, sbyte type)
        {
            short fcd;

            // Negative rates are rejected along with the sentinel, so a valid encoded rate is
            // never negative.
            if (rate == -32768.0 || rate < 0.0)
            {
                fcd = -32768;
            }
            else
            {
                switch (type)
                {
                    case (sbyte)(0):
                        if (dbq == 1)
                            rate = (float)(rate / 2.54);
                        else
                            rate = (float)(rate / 0.1);
                        break;
                    case (sbyte)(2):
                    case (sbyte)(5):
                        if (dbq == 1)
                            rate = (float)(rate / 0.2);
                        else
                            rate = (float)(rate / 0.007874015748031498);
                        break;
                    // For type 3 the step is 1 when dbq is 1, so no division is needed and only
                    // the other path multiplies by 25.4.
                    case (sbyte)(3):
                        if (dbq != 1)
                            rate = (float)(rate * 25.4);
                        break;
                    case (sbyte)(6):
                        if (dbq == 1)
                            rate = (float)(rate / 0.1);
                        else
                            rate = (float)(rate / 0.003937007874015749);
                        break;
                    default:
                        if (dbq == 1)
                            rate = (float)(rate / 0.254);
                        else
                            rate = (float)(rate / 0.01);
                        break;
                }
                // Results above the short range give the sentinel instead of a truncated value.
                if (rate > 32767.0)
                {
                    fcd = -32768;
                }
                else
                {
                    fcd = (short)(int)(rate + 0.5);
                }
            }
            return fcd;
        }

        /// <summary>
        /// Computes dew point in degrees F from a temperature in F and relative humidity in
        /// percent. It returns the sentinel when humidity is outside 1 to 100 or temperature is
        /// outside -100 to 200. For example, 68 F at 50 % gives about 9.25 C, or about 48.6 F.
        /// </summary>
        internal static float fce(float tempValue, float humValue)
        {
            double vaporPressure, numerator, denominator, dewPoint;
            float fce;

            // Humidity below 1 is rejected, which keeps the logarithm of the vapour pressure
            // finite.
            if (humValue < 1.0 || humValue > 100.0 || tempValue < -100.0 || tempValue > 200.0)
            {
                fce = -32768f;
            }
            else
            {
                // F to C, since the Magnus-form constants 6.112, 17.62 and 243.12 expect Celsius.
                tempValue = (float)(0.5555555555555556 * (tempValue - 32.0));
                vaporPressure = humValue * 0.01 * 6.112 * Math.Exp(17.62 * tempValue / (tempValue + 243.12));
                // Inverts the Magnus form. 440.1 is 243.12 * ln(6.112) and 19.43 is 17.62 +
                // ln(6.112), so the dew point is worked out from ln(vapour pressure) alone.
                numerator = 243.12 * Math.Log(vaporPressure) - 440.1;
                denominator = 19.43 - Math.Log(vaporPressure);
                dewPoint = numerator / denominator;
                // Rounding can push the result slightly above the air temperature near 100 %, so
                // it is capped at the temperature.
                if (dewPoint > tempValue)
                {
                    dewPoint = tempValue;
                }
                // Back to Fahrenheit, matching the unit of the input.
                dewPoint = 1.8 * dewPoint + 32.0;
                fce = (float)dewPoint;
            }
            return fce;
        }
    }
}
