/*
 * Packs scaled signal values into a 64-bit message word, reads them back out, and builds or
 * extracts a signal's bytes within a frame, for both little-endian and big-endian bit numbering.
 * Big-endian fields are mapped onto the word's little-endian bit positions through bitReverse and
 * the formula 63 - bitReverse(offset) - (length - 1), which Encode, shield and Decode share.
 * Element-level methods convert between the physical value and the raw integer, as raw = (value -
 * offset) / resolution, and write RawValue back to the element. Encode only ORs bits into the
 * word, so a field that already holds bits keeps them unless shield has cleared it first.
 */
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
    /// LicenseManager.Validate runs once, before the first use of the type, and throws
    /// LicenseException when no valid license is granted, so no codec member is reachable without
    /// one.
    /// </summary>
    static MessageCodec() => ValidateLicense(GetTypeFromHandle(typeof(MessageCodec).TypeHandle));

    /// <summary>
    /// The loop builds the mask one bit at a time, so length 64 gives all ones; a single shift
    /// would not, because C# masks shift counts to six bits. Length 3 gives 0b111, and length 0 or
    /// less gives 0.
    /// </summary>
    public ulong GetMask(int length)
    {
      ulong num = 0UL;
      for (int index = 0; index < length; ++index)
        num = num << 1 | 1UL;
      return num;
    }

    /// <summary>
    /// Mirrors a bit within its byte and keeps the byte: pos 10 gives 8 + (7 - 2) = 13.
    /// </summary>
    public int bitReverse(int pos) => pos / 8 * 8 + (7 - pos % 8);

    public ulong Encode(ulong value, int length, int offset, ByteOrder order, ulong message)
    {
      // Example: offset 7, length 8 gives 63 - 0 - 7 = 56, so the field fills bits 56 to 63, the
      // word's top byte.
      if (order == ByteOrder.BigEndian)
        offset = 63 - this.bitReverse(offset) - (length - 1);
      message |= value << offset;
      return message;
    }

    public ulong Encode(BusDataElement element, ulong message)
    {
      bool clamped = false;
      // Example: value 25, physics offset -40, resolution 0.5 gives num 130.
      double num = (ToDouble(GetDataValue(element)) - GetPhysicsOffset(element)) / GetResolution(element);
      ulong value = 0UL;
      // Signed fields hold two's complement in the range -2^(length-1) to 2^(length-1) - 1; a
      // value type that is neither Signed nor Unsigned leaves value at 0.
      if (GetValueType(element) == ValueType.Signed)
      {
        if (num < 0.0)
        {
          if (num > -1.0 * Power(2.0, GetLength(element) - 1))
          {
            // Length 8, num -3 gives 256 - 3 = 253. The cast truncates, so -2.5 also gives 253.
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
          // Convert.ToUInt64 rounds to the nearest integer, with ties to even, instead of
          // truncating.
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
      value &= this.GetMask(GetLength(element));
      SetRawValue(element, value);
      message = this.Encode(value, GetLength(element), GetOffset(element), GetByteOrder(element), message);
      // After clamping, the element's Value is replaced by the decoded limit. For example,
      // unsigned length 4 with num 20 stores 15.
      if (clamped)
        SetValue(element, this.Decode(element, message));
      return message;
    }

    public byte[] Encode(BusDataElement element)
    {
      int byteCount;
      if (GetByteOrder(element) == ByteOrder.BigEndian)
      {
        // Example: little-endian start bit 12 with length 8 spans bytes 1 to 2, since 19 / 8 - 12
        // / 8 + 1 = 2.
        byteCount = GetStartBit(element) / 8 - GetOffset(element) / 8 + 1;
      }
      else
      {
        if (GetStartBit(element) % 8 != 0)
          byteCount = (GetStartBit(element) + GetLength(element) - 1) / 8 - GetStartBit(element) / 8 + 1;
        else
          byteCount = (int) Ceil(GetLength(element) / 8.0);
      }
      byte[] data = new byte[byteCount];
      if (GetSignalType(element) != SigType.ASCII)
      {
        // The raw value is truncated and masked here, not clamped, so an out-of-range value wraps.
        ulong raw = (ulong) ((ToDouble(GetDataValue(element)) - GetPhysicsOffset(element)) / GetResolution(element)) & this.GetMask(GetLength(element));
        SetRawValue(element, raw);
        int offset = GetOffset(element);
        bool bigEndian = GetByteOrder(element) == ByteOrder.BigEndian;
        if (bigEndian)
          offset = (GetStartBit(element) / 8 + 1) * 8 - 1 - this.bitReverse(offset) - (GetLength(element) - 1);
        // Only offset % 8 is used, so the value is shifted within its first byte. BitConverter
        // writes in machine byte order, which is little-endian on common platforms.
        byte[] bytes = (byte[]) ToBytes(raw << offset % 8);
        for (int index = 0; index < data.Length; ++index)
        {
          if (bigEndian)
            data[data.Length - 1 - index] = bytes[index];
          else
            data[index] = bytes[index];
        }
      }
      else
      {
        // For ASCII signals, the text's bytes are returned and the byte count computed above is
        // discarded.
        data = (byte[]) EncodeBytes(GetAsciiEncoding(), ToText(GetDataValue(element)));
      }
      return data;
    }

    public ulong shield(int length, int offset, ByteOrder order, ulong message)
    {
      if (order == ByteOrder.BigEndian)
        offset = 63 - this.bitReverse(offset) - (length - 1);
      // Clears the field's bits and keeps all other bits. Call it before Encode when overwriting a
      // field.
      return message & ~(this.GetMask(length) << offset);
    }

    public ulong Decode(int length, int offset, ByteOrder order, ulong message)
    {
      if (order == ByteOrder.BigEndian)
        offset = 63 - this.bitReverse(offset) - (length - 1);
      return message >> offset & this.GetMask(length);
    }

    public double Decode(BusDataElement element, ulong message)
    {
      ulong data = this.Decode(GetLength(element), GetOffset(element), GetByteOrder(element), message);
      SetRawValue(element, data);
      if (GetValueType(element) == ValueType.Signed)
      {
        double num = GetRawValue(element);
        // Length 8, raw 253 gives -(256 - 253) = -3 before scaling.
        if (GetRawValue(element) >= Power(2.0, GetLength(element) - 1))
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
        int byteCount;
        bool bigEndian = GetByteOrder(element) == ByteOrder.BigEndian;
        if (bigEndian)
          byteCount = GetStartBit(element) / 8 - GetOffset(element) / 8 + 1;
        else
          byteCount = (GetStartBit(element) + GetLength(element) - 1) / 8 - GetStartBit(element) / 8 + 1;
        byte[] frameBytes = new byte[byteCount];
        byte[] signalBytes = new byte[byteCount];
        // The copy starts at byte Offset / 8 for big-endian and at byte StartBit / 8 otherwise.
        // Big-endian bytes are then reversed, so the least significant byte comes first.
        for (int index = 0; index < frameBytes.Length; ++index)
          frameBytes[index] = data[(bigEndian ? GetOffset(element) : GetStartBit(element)) / 8 + index];
        if (bigEndian)
        {
          for (int index = 0; index < frameBytes.Length; ++index)
            signalBytes[signalBytes.Length - 1 - index] = frameBytes[index];
        }
        else
        {
          for (int index = 0; index < frameBytes.Length; ++index)
            signalBytes[index] = frameBytes[index];
        }
        res = signalBytes;
      }
      catch (Exception)
      {
        res = null;
      }
      return res;
    }

    /// <summary>
    /// These helpers cast their object argument to DataElement or BusDataElement, so any other type
    /// throws InvalidCastException.
    /// </summary>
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
