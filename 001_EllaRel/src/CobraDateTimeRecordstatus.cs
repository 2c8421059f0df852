/*
 * Packs a timestamp and a 6-bit record status into one 64-bit value. From low to high bits the
 * fields are status (0-5), microseconds (6-15), milliseconds (16-25), seconds (26-31), minutes
 * (32-37), hour (38-42), day (43-47), month (48-51) and year (52-63), so larger raw numbers are
 * later times. The constructors build this layout from a DateTime, from separate fields, from a
 * yyyyMMdd string or from a raw value. A daily value fills every time field with its maximum as a
 * sentinel. The DateTime property decodes the layout, and the comparison operators use the
 * sentinel to compare daily values by date alone.
 */
using System;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit, Pack = 1)]
[Serializable()]
internal struct CobraDateTimeRecordstatus
{
    [FieldOffset(0)]
    public ulong raw;


    public DateTime DateTime
    {
        get
        {
            // ul1 holds year, month, day, hour and minute. ul2 holds seconds, milliseconds,
            // microseconds and status; microseconds and status are not decoded here.
            uint ul1 = (uint)(raw >> 32);
            uint ul2 = (uint)(raw & 0xFFFFFFFF);

            // A zero high half reads as DateTime.MinValue, as with the raw 0 that the yyyyMMdd
            // constructor leaves for a string of the wrong length.
            if (ul1 == 0)
                return DateTime.MinValue;

            // A year field of 4095 reads as DateTime.MaxValue; this is the cap the DateTime
            // constructor writes for late years.
            if ((ul1 & 0xFFF00000) >> 20 >= 4095)
                return DateTime.MaxValue;

            // Minute field 63 is the daily sentinel, so only the date is returned. Hour 31 and
            // minute 63 would not be valid DateTime parts.
            if ((ul1 & 0x3f) == 63)
                return new DateTime((Int32)((ul1 & 0xFFF00000) >> 20), (Int32)((ul1 & 0x000F0000) >> 16), (Int32)((ul1 & 0x0000F800) >> 11));

            // For example, hour 14 stored as 14<<38 sits in ul1 as 14<<6, and (ul1 & 0x7c0) >> 6
            // gives 14 back.
            return new DateTime((Int32)((ul1 & 0xFFF00000) >> 20), (Int32)((ul1 & 0x000F0000) >> 16), (Int32)((ul1 & 0x0000F800) >> 11), (Int32)((ul1 & 0x000007c0) >> 6), (Int32)(ul1 & 0x0000003F), (Int32)((ul2 & 0xfc000000) >> 26), (Int32)((ul2 & 0x03ff0000) >> 16));
        }
    }

    public int RecordStatus
    {
        get { return (int)(raw & 0x3f); }
    }

    /// <summary>
    /// If either operand has the daily sentinel (minute field 63), both are cut to bits 43 and up,
    /// so only year, month and day are compared. Otherwise only the status bits are dropped. The
    /// same rule holds for every operator below, so a daily and an intraday value on the same date
    /// are equal here, as are values that differ only in status.
    /// </summary>
    public static bool operator <(CobraDateTimeRecordstatus x, CobraDateTimeRecordstatus y) { uint ulx = (uint)(y.raw >> 32); uint uly = (uint)(x.raw >> 32); bool bDaily = ((uly & 0x3f) == 63); bool bDaily2 = ((ulx & 0x3f) == 63); if (bDaily || bDaily2) return ((x.raw) >> 43 << 43) < ((y.raw) >> 43 << 43); return ((x.raw) >> 6 << 6) < ((y.raw) >> 6 << 6); }

    public static bool operator <=(CobraDateTimeRecordstatus x, CobraDateTimeRecordstatus y) { uint ulx = (uint)(y.raw >> 32); uint uly = (uint)(x.raw >> 32); bool bDaily = ((uly & 0x3f) == 63); bool bDaily2 = ((ulx & 0x3f) == 63); if (bDaily || bDaily2) return ((x.raw) >> 43 << 43) <= ((y.raw) >> 43 << 43); return ((x.raw) >> 6 << 6) <= ((y.raw) >> 6 << 6); }

    public static bool operator >(CobraDateTimeRecordstatus x, CobraDateTimeRecordstatus y) { uint ulx = (uint)(y.raw >> 32); uint uly = (uint)(x.raw >> 32); bool bDaily = ((uly & 0x3f) == 63); bool bDaily2 = ((ulx & 0x3f) == 63); if (bDaily || bDaily2) return ((x.raw) >> 43 << 43) > ((y.raw) >> 43 << 43); return ((x.raw) >> 6 << 6) > ((y.raw) >> 6 << 6); }

    public static bool operator >=(CobraDateTimeRecordstatus x, CobraDateTimeRecordstatus y) { uint ulx = (uint)(y.raw >> 32); uint uly = (uint)(x.raw >> 32); bool bDaily = ((uly & 0x3f) == 63); bool bDaily2 = ((ulx & 0x3f) == 63); if (bDaily || bDaily2) return ((x.raw) >> 43 << 43) >= ((y.raw) >> 43 << 43); return ((x.raw) >> 6 << 6) >= ((y.raw) >> 6 << 6); }

    public static bool operator ==(CobraDateTimeRecordstatus x, CobraDateTimeRecordstatus y) { uint ulx = (uint)(y.raw >> 32); uint uly = (uint)(x.raw >> 32); bool bDaily = ((uly & 0x3f) == 63); bool bDaily2 = ((ulx & 0x3f) == 63); if (bDaily || bDaily2) return ((x.raw) >> 43 << 43) == ((y.raw) >> 43 << 43); return ((x.raw) >> 6 << 6) == ((y.raw) >> 6 << 6); }

    public static bool operator !=(CobraDateTimeRecordstatus x, CobraDateTimeRecordstatus y) { uint ulx = (uint)(y.raw >> 32); uint uly = (uint)(x.raw >> 32); bool bDaily = ((uly & 0x3f) == 63); bool bDaily2 = ((ulx & 0x3f) == 63); if (bDaily || bDaily2) return ((x.raw) >> 43 << 43) != ((y.raw) >> 43 << 43); return ((x.raw) >> 6 << 6) != ((y.raw) >> 6 << 6); }

    /// <summary>
    /// Orders by the full raw value with status included, unlike the operators. It therefore tells
    /// apart a daily and an intraday value on one date, and values that differ only in status.
    /// </summary>
    public int CompareTo(CobraDateTimeRecordstatus other)
    {
        if (raw > other.raw)
            return 1;

        if (raw == other.raw)
            return 0;

        else
            return -1;

    }

    public bool Equals(CobraDateTimeRecordstatus other)
    {
        return raw == other.raw;
    }

    public override bool Equals(object obj)
    {
        if (obj == null || !(obj is CobraDateTimeRecordstatus))
        {
            return false;
        }

        return raw == ((CobraDateTimeRecordstatus)obj).raw;
    }

    /// <summary>
    /// XOR of the two 32-bit halves; this matches Equals, which compares the full raw value.
    /// </summary>
    public override int GetHashCode()
    {
        return (int)(raw >> 32 ^ (raw & 0xFFFFFFFF));
    }

    public CobraDateTimeRecordstatus(ulong newval)
    {
        raw = newval;
    }

    /// <summary>
    /// Only an 8-character string is parsed; any other length leaves raw at 0. An 8-character
    /// string that is not a valid yyyyMMdd date makes ParseExact throw.
    /// </summary>
    public CobraDateTimeRecordstatus(string yyyymmdd)
    {
        // Default to an empty record
        this.raw = 0;

        if (yyyymmdd.Length == 8)
        {
            var dt = DateTime.ParseExact(yyyymmdd, "yyyyMMdd",
                System.Globalization.CultureInfo.InvariantCulture);
            this = new CobraDateTimeRecordstatus(dt, true, 0);
        }
    }

    public CobraDateTimeRecordstatus(UInt64 newval, Int32 recordstatus)
    {
        raw = ((newval) >> 6 << 6); // remove any pre-existing record status
        // Status is masked to six bits, so 65 is stored as 1.
        raw |= (ulong)recordstatus & 0x3F;
    }

    public CobraDateTimeRecordstatus(DateTime newdate, int recordstatus) : this(newdate, true, recordstatus)
    {
    }

    public CobraDateTimeRecordstatus(DateTime newdate) : this(newdate, true, 0)
    {
    }

    /// <summary>
    /// Intraday values store hour down to millisecond and leave microseconds at 0, while daily
    /// values set every time field to its maximum. incompleteBar affects only daily values: it
    /// clears bit 6, so the microsecond field holds 1022 instead of 1023 and the incomplete bar's
    /// raw value sorts just below a complete one.
    /// </summary>
    public CobraDateTimeRecordstatus(DateTime newdate, bool isdaily, int recordstatus, bool incompleteBar = false)
    {
        raw = 0;
        raw |= (ulong)recordstatus & 0x3F;

        if (isdaily == false)
        {
            raw |= (ulong)newdate.Millisecond << 16;
            raw |= (ulong)newdate.Second << 26;
            raw |= (ulong)newdate.Minute << 32;
            raw |= (ulong)newdate.Hour << 38;
        }
        else
        {
            if (incompleteBar)
            {
                raw |= 0x000000000000FF80; // at the end of day
            }
            else
            {
                raw |= 0x000000000000FFC0; // at the end of day
            }
            raw |= 67043328UL; // value = 1023 millisecond
            raw |= 63UL << 26; // value = 63 seconds
            raw |= 63UL << 32; // value = 63 minutes
            raw |= 31UL << 38; // value = 31 hrs
        }

        // Years from 4095 on are clamped to day 31, month 12, year 4095, which the DateTime
        // property returns as MaxValue.
        if (newdate.Year < 4095)
        {
            raw |= (ulong) newdate.Day << 43;
            raw |= (ulong) newdate.Month << 48;
            raw |= (ulong) newdate.Year << 52;
        }
        else
        {
            // Max date
            raw |= 31UL << 43; // day = 31
            raw |= 12UL << 48; // month = 12
            raw |= 4095UL << 52; // year max
        }

    }

    /// <summary>
    /// Only status is masked, so each other value must fit its width (for example hour below 32,
    /// microsec below 1024) or it spills into the next field. With incompleteBar the microsecond
    /// field becomes 1022 and microsec is ignored.
    /// </summary>
    public CobraDateTimeRecordstatus(int year, int month, int dayofmonth, int hour,
        int minute, int second, int ms, int microsec, int recordstatus,
        bool incompleteBar = false)
    {
        raw = 0;
        // The last 6 bits are reserved for the record status field
        raw |= (ulong)recordstatus & 0x3F;
        if (incompleteBar)
        {
            raw |= 0x000000000000FF80; // at the end of day
        }
        else
        {
            raw |= (ulong)microsec << 6;
        }
        raw |= (ulong)ms << 16;
        raw |= (ulong)second << 26;
        raw |= (ulong)minute << 32;
        raw |= (ulong)hour << 38;
        raw |= (ulong)dayofmonth << 43;
        raw |= (ulong)month << 48;
        raw |= (ulong)year << 52;
    }

    public CobraDateTimeRecordstatus(int year, int month, int dayofmonth,
        int recordstatus, bool incompleteBar = false)
    {
        // The sentinel ORs that follow set every time bit from 7 to 42. Bit 6 is set only when
        // incompleteBar is false.
        raw = 0;
        raw |= (ulong)recordstatus & 0x3F;
        if (incompleteBar)
        {
            raw |= 0x000000000000FF80; // at the end of day
        }
        else
        {
            raw |= 0x000000000000FFC0; // at the end of day
        }
        raw |= 67043328UL; // value = 1023 millisecond
        raw |= 63UL << 26; // value = 63 seconds
        raw |= 63UL << 32; // value = 63 minutes
        raw |= 31UL << 38; // value = 31 hrs
        // Day, month and year go in unmasked and must fit 5, 4 and 12 bits.
        raw |= (ulong)dayofmonth << 43;
        raw |= (ulong)month << 48;
        raw |= (ulong)year << 52;
    }
}
