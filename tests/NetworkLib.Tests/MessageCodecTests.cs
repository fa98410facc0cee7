using NetworkLib;
using SmartCore;
using Xunit;

namespace NetworkLib.Tests
{
    public class MessageCodecTests
    {
        private readonly MessageCodec codec = new MessageCodec();

        [Fact]
        public void PhysicalValueGoesIntoTheFrameValueAndBack()
        {
            // Raw = (25 - 5) / 0.5 = 40 = 0x28; at bit 8 the frame becomes 0x2800.
            BusDataElement speed = new BusDataElement { StartBit = 8, Length = 8, Resolution = 0.5, PhysicsOffsetValue = 5, Value = 25.0 };
            ulong frame = codec.Encode(speed, 0UL);
            Assert.Equal(0x2800UL, frame);
            Assert.Equal(40UL, speed.RawValue);
            Assert.Equal(25.0, codec.Decode(speed, frame));
        }

        [Fact]
        public void BigEndianSignalRunsFromItsMostSignificantBit()
        {
            BusDataElement signal = new BusDataElement { Byteorder = ByteOrder.BigEndian, StartBit = 8, Length = 12, Value = 0xABC };
            Assert.Equal(3, signal.Offset);
            ulong frame = codec.Encode(signal, 0UL);
            // 0xABC lands in bits 48 to 59 of the frame.
            Assert.Equal(0x0ABC000000000000UL, frame);
            Assert.Equal(0xABC, codec.Decode(signal, frame));
        }

        [Fact]
        public void SignedValueUsesTwosComplement()
        {
            BusDataElement signal = new BusDataElement { ValueType = ValueType.Signed, StartBit = 0, Length = 8, Value = -3 };
            ulong frame = codec.Encode(signal, 0UL);
            // -3 in 8 bits of two's complement is 0xFD = 253.
            Assert.Equal(253UL, frame);
            Assert.Equal(-3.0, codec.Decode(signal, frame));
        }

        [Fact]
        public void ValuePastTheRangeIsClampedAndWrittenBack()
        {
            BusDataElement unsigned = new BusDataElement { StartBit = 4, Length = 4, Value = 20 };
            // Four unsigned bits hold 0 to 15, so 20 is clamped to 15 (0xF at bit 4), and the
            // clamped value is written back to Value.
            Assert.Equal(0xF0UL, codec.Encode(unsigned, 0UL));
            Assert.Equal(15.0, unsigned.Value);

            BusDataElement below = new BusDataElement { StartBit = 0, Length = 4, Value = -2 };
            Assert.Equal(0UL, codec.Encode(below, 0UL));
            Assert.Equal(0.0, below.Value);

            BusDataElement signed = new BusDataElement { ValueType = ValueType.Signed, StartBit = 0, Length = 8, Value = 300 };
            Assert.Equal(127UL, codec.Encode(signed, 0UL));
            Assert.Equal(127.0, signed.Value);
            signed.Value = -300;
            // Eight signed bits hold -128 to 127, so -300 becomes -128 = 0x80.
            Assert.Equal(0x80UL, codec.Encode(signed, 0UL));
            Assert.Equal(-128.0, signed.Value);
        }

        [Fact]
        public void ShieldClearsOnlyTheSignalsBits()
        {
            Assert.Equal(0xFFFFFFFFFFFF00FFUL, codec.shield(8, 8, ByteOrder.Intel, ulong.MaxValue));
            // With BigEndian, (12, 3) clears bits 48 to 59, the bits the 12-bit signal above
            // fills.
            Assert.Equal(0xF000FFFFFFFFFFFFUL, codec.shield(12, 3, ByteOrder.BigEndian, ulong.MaxValue));
        }

        [Fact]
        public void SignalGoesIntoItsBytesAndOutOfAFrame()
        {
            BusDataElement intel = new BusDataElement { StartBit = 4, Length = 12, Value = 0xABC };
            // 0xABC shifted up by 4 is 0xABC0, and only the two bytes the signal covers come back,
            // lowest first.
            Assert.Equal(new byte[] { 0xC0, 0xAB }, codec.Encode(intel));
            Assert.Equal(new byte[] { 0xC0, 0xAB }, codec.Decode(intel, new byte[] { 0xC0, 0xAB, 0, 0, 0, 0, 0, 0 }));

            BusDataElement bigEndian = new BusDataElement { Byteorder = ByteOrder.BigEndian, StartBit = 8, Length = 12, Value = 0xABC };
            Assert.Equal(new byte[] { 0x0A, 0xBC }, codec.Encode(bigEndian));
            // For BigEndian, Decode gives the two bytes in the reverse of Encode's order.
            Assert.Equal(new byte[] { 0xBC, 0x0A }, codec.Decode(bigEndian, new byte[] { 0x0A, 0xBC, 0, 0, 0, 0, 0, 0 }));
        }

        [Fact]
        public void UnalignedSignalEndingOnAByteTakesNoExtraByte()
        {
            BusDataElement nibble = new BusDataElement { StartBit = 4, Length = 4, Value = 5 };
            // Bits 4 to 7 fit in byte 0, so one byte comes back.
            Assert.Equal(new byte[] { 0x50 }, codec.Encode(nibble));
        }

        [Fact]
        public void AsciiSignalIsItsText()
        {
            BusDataElement text = new BusDataElement { SignalType = SigType.ASCII, StartBit = 0, Length = 16, Value = "OK" };
            // The bytes are the ASCII codes of "OK".
            Assert.Equal(new byte[] { 0x4F, 0x4B }, codec.Encode(text));
        }

        [Fact]
        public void FrameTooShortGivesNull()
        {
            BusDataElement signal = new BusDataElement { StartBit = 56, Length = 16 };
            // Bits 56 to 71 run past an 8-byte frame.
            Assert.Null(codec.Decode(signal, new byte[8]));
        }
    }
}
