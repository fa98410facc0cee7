using System;
using System.ComponentModel;
using System.Text;
using SmartCore;
using SmartFrameWork;

namespace NetworkLib
{
  [LicenseProvider(typeof(LicenseTypes.CodecLicenseProvider))]
  public class MessageCodec
  {
    /// <summary>
    /// LicenseManager.Validate throws when no valid license is granted, so the type cannot be used
    /// at all until validation succeeds.
    /// </summary>
    static MessageCodec() => ValidateLicense(GetTypeFromHandle(typeof(MessageCodec).TypeHandle));

    public ulong GetMask(int length)
    {
      ulong num = 0UL;
      for (int index = 0; index < length; ++index)
      {
        if (index < length)
          num = num << 1 | 1UL;
      }
      return num;
    }

    /// <summary>
    /// Mirrors the bit index inside its byte while keeping the byte, e.g. 10 (byte 1, bit 2)
    /// becomes 13 (byte 1, bit 5).
    /// </summary>
    public int bitReverse(int pos) => pos / 8 * 8 + (7 - pos % 8);

    public ulong Encode(ulong value, int length, int offset, ByteOrder order, ulong message)
    {
      bool flag = order == ByteOrder.BigEndian;
      if (flag)
        offset = 63 - this.bitReverse(offset) - (length - 1);
      // Bits are only OR-ed in, so the field must already be zero in message (see shield) or old
      // bits stay set.
      message |= value << offset;
      return message;
    }

    public ulong Encode(BusDataElement element, ulong message)
    {
      bool clamped = false;
      // Physical value to raw count: (value - offset) / resolution, e.g. (25 - 5) / 0.5 = 40.
      double num = (ToDouble(GetDataValue(element)) - GetPhysicsOffset(element)) / GetResolution(element);
      ulong value = 0UL;
      if (GetValueType(element) == ValueType.Signed)
      {
        if (num < 0.0)
        {
          if (num > -1.0 * Power(2.0, GetLength(element) - 1))
          {
            // Two's complement in length bits, e.g. length 8 and -3 gives 256 - 3 = 253.
            value = (ulong) (Power(2.0, GetLength(element)) + num);
          }
          else
          {
            clamped = true;
            // Cast through long, as a negative double cast straight to ulong is unspecified in C#;
            // the mask below keeps the length bits.
            value = (ulong) (long) (-1.0 * Power(2.0, GetLength(element) - 1));
          }
        }
        else if (num >= Power(2.0, GetLength(element) - 1))
        {
          clamped = true;
          value = (ulong) Power(2.0, GetLength(element) - 1) - 1UL;
        }
        else
        {
          value = ToUnsignedLong(num);
        }
      }
      else if (GetValueType(element) == ValueType.Unsigned)
      {
        if (num >= Power(2.0, GetLength(element)))
        {
          clamped = true;
          value = (ulong) Power(2.0, GetLength(element)) - 1UL;
        }
        else if (num < 0.0)
        {
          clamped = true;
          value = 0UL;
        }
        else
        {
          value = ToUnsignedLong(num);
        }
      }
      // Keeps value inside length bits so the shift cannot spill into neighbouring fields.
      value &= this.GetMask(GetLength(element));
      SetRawValue(element, value);
      message = this.Encode(value, GetLength(element), GetOffset(element), GetByteOrder(element), message);
      // After a clamp the element's Value is set from the bits actually written, so it matches the
      // stored raw value.
      if (clamped)
        SetValue(element, this.Decode(element, message));
      return message;
    }

    public byte[] Encode(BusDataElement element)
    {
      int num1;
      if (GetByteOrder(element) == ByteOrder.BigEndian)
      {
        // Big-endian byte count is the distance from the start byte back to the byte holding
        // Offset, plus one.
        num1 = GetStartBit(element) / 8 - GetOffset(element) / 8 + 1;
      }
      else
      {
        bool flag = GetStartBit(element) % 8 != 0;
        if (flag)
          num1 = (GetStartBit(element) + GetLength(element) - 1) / 8 - GetStartBit(element) / 8 + 1;
        else
          num1 = (int) Ceil((double) GetLength(element) / 8.0);
      }
      byte[] data1 = new byte[num1];
      bool flag1 = GetSignalType(element) != SigType.ASCII;
      if (flag1)
      {
        // Unlike the ulong Encode, there is no rounding or clamping here; the cast truncates
        // toward zero before masking.
        ulong data2 = (ulong) ((ToDouble(GetDataValue(element)) - GetPhysicsOffset(element)) / GetResolution(element)) & this.GetMask(GetLength(element));
        SetRawValue(element, data2);
        int offset = GetOffset(element);
        bool flag2 = GetByteOrder(element) == ByteOrder.BigEndian;
        if (flag2)
          offset = (GetStartBit(element) / 8 + 1) * 8 - 1 - this.bitReverse(offset) - (GetLength(element) - 1);
        // BitConverter gives bytes in machine order, so this reversal assumes a little-endian
        // host.
        byte[] bytes = (byte[]) ToBytes(data2 << offset % 8);
        for (int index = 0; index < data1.Length; ++index)
        {
          if (flag2)
            data1[data1.Length - 1 - index] = bytes[index];
          else
            data1[index] = bytes[index];
        }
      }
      else
      {
        // ASCII signals ignore length and layout; the array size is the text length.
        data1 = (byte[]) EncodeBytes(GetAsciiEncoding(), ToText(GetDataValue(element)));
      }
      return data1;
    }

    public ulong shield(int length, int offset, ByteOrder order, ulong message)
    {
      ulong num;
      bool flag = order == ByteOrder.BigEndian;
      if (flag)
        offset = 63 - this.bitReverse(offset) - (length - 1);
      // Clears only this field's bits and keeps the rest, ready for Encode to OR in a new value.
      num = message & ~(this.GetMask(length) << offset);
      return num;
    }

    public ulong Decode(int length, int offset, ByteOrder order, ulong message)
    {
      ulong num;
      bool flag1 = order == ByteOrder.BigEndian;

      if (flag1)
        offset = 63 - this.bitReverse(offset) - (length - 1);
      num = message >> offset & this.GetMask(length);
      return num;
    }

    public double Decode(BusDataElement element, ulong message)
    {
      ulong data = this.Decode(GetLength(element), GetOffset(element), GetByteOrder(element), message);
      SetRawValue(element, data);
      bool flag = GetValueType(element) == ValueType.Signed;
      if (flag)
      {
        double num = GetRawValue(element);
        // Top bit set means negative; e.g. length 8 and raw 253 gives -(256 - 253) = -3.
        bool flag1 = GetRawValue(element) >= Power(2.0, GetLength(element) - 1);
        if (flag1)
          num = -1.0 * (Power(2.0, GetLength(element)) - GetRawValue(element));
        return num * GetResolution(element) + GetPhysicsOffset(element);
      }
      return GetRawValue(element) * GetResolution(element) + GetPhysicsOffset(element);
    }

    public byte[] Decode(BusDataElement element, byte[] data)
    {
      byte[] res = null;
      try
      {
        int num1;
        bool flag1 = GetByteOrder(element) == ByteOrder.BigEndian;
        if (flag1)
          num1 = GetStartBit(element) / 8 - GetOffset(element) / 8 + 1;
        else
          num1 = (GetStartBit(element) + GetLength(element) - 1) / 8 - GetStartBit(element) / 8 + 1;
        byte[] numArray1 = new byte[num1];
        byte[] numArray2 = new byte[num1];
        for (int index2 = 0; index2 < numArray1.Length; ++index2)
          numArray1[index2] = data[(flag1 ? GetOffset(element) : GetStartBit(element)) / 8 + index2];
        if (GetByteOrder(element) == ByteOrder.BigEndian)
        {
          for (int index3 = 0; index3 < numArray1.Length; ++index3)
            numArray2[numArray2.Length - 1 - index3] = numArray1[index3];
        }
        else
        {
          for (int index4 = 0; index4 < numArray1.Length; ++index4)
            numArray2[index4] = numArray1[index4];
        }
        res = numArray2;
      }
      catch (Exception)
      {
        // Any failure, including an out-of-range index, gives null instead of an exception.
        res = null;
      }
      return res;
    }

    internal static object GetDataValue(object e) => ((SmartCore.DataElement) e).Value;

    internal static double ToDouble(object e) => Convert.ToDouble(e);

    internal static double GetPhysicsOffset(object e) => ((BusDataElement) e).PhysicsOffsetValue;

    internal static double GetResolution(object e) => ((BusDataElement) e).Resolution;

    internal static ValueType GetValueType(object e) => ((BusDataElement) e).ValueType;

    internal static int GetLength(object e) => ((BusDataElement) e).Length;

    internal static double Power(double x, double y) => Math.Pow(x, y);

    internal static ulong ToUnsignedLong(double value) => Convert.ToUInt64(value);

    internal static void SetRawValue(object e, ulong value) => ((SmartCore.DataElement) e).RawValue = value;

    internal static int GetOffset(object e) => ((BusDataElement) e).Offset;

    internal static ByteOrder GetByteOrder(object e) => ((BusDataElement) e).Byteorder;

    internal static void SetValue(object e, object value) => ((SmartCore.DataElement) e).Value = value;

    internal static int GetStartBit(object e) => ((BusDataElement) e).StartBit;

    internal static double Ceil(double value) => Math.Ceiling(value);

    internal static SigType GetSignalType(object e) => ((BusDataElement) e).SignalType;

    internal static object GetAsciiEncoding() => Encoding.ASCII;

    internal static object ToText(object value) => Convert.ToString(value);

    internal static object EncodeBytes(object encoding, object text) => ((Encoding) encoding).GetBytes((string) text);

    internal static object ToBytes(ulong value) => BitConverter.GetBytes(value);

    internal static ulong GetRawValue(object e) => ((SmartCore.DataElement) e).RawValue;

    internal static Type GetTypeFromHandle(RuntimeTypeHandle handle) => Type.GetTypeFromHandle(handle);

    internal static void ValidateLicense(Type type) => LicenseManager.Validate(type);
  }
}
