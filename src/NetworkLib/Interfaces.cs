/*
 * Describes how a bus signal value is encoded: its kind, range, factor, offset, unit, optional
 * enumerated value with its text, and the data elements it covers.
 */
using System;
using System.Collections.Generic;

namespace NetworkLib
{
    public interface IEncodingValue
    {
        SigType Type { get; }
        int Min { get; }
        int Max { get; }
        double Factor { get; }
        double Offset { get; }
        string Unit { get; }
        int EnumValue { get; }
        string EnumDescription { get; }
        ICollection<BusDataElement> Signals { get; }
    }

    /// <summary>
    /// Each member has an explicit number, so reordering them leaves every value unchanged.
    /// </summary>
    public enum SigType
    {
        Default = 0,
        Range = 1,
        RangeSigned = 2,
        ASCII = 3,
        Discrete = 4,
        Control = 5,
        ReferencePGN = 6,
        DTC = 7,
        StringDelimiter = 8,
        StringLength = 9,
        StringLengthControl = 10,
        Physical = 11,
        Logical = 12
    }

    /// <summary>
    /// Inside NetworkLib this name resolves to this enum rather than System.ValueType; values skip
    /// 3, so casting a byte of 3 gives an unnamed value.
    /// </summary>
    public enum ValueType : byte
    {
        Unsigned = 0,
        Signed = 1,
        IEEE_Float = 2,
        IEEE_Double = 4
    }
}
