using System.ComponentModel;
using System.Drawing.Design;
using SmartCore;

namespace NetworkLib
{
    /// <summary>
    /// One signal of a bus message: where its bits lie in the frame and how its raw count maps to
    /// the physical value (raw * Resolution + PhysicsOffsetValue).
    /// </summary>
    public class BusDataElement : DataElement
    {
        public SigType SignalType { get; set; }

        public ValueType ValueType { get; set; }

        public ByteOrder Byteorder { get; set; }

        /// <summary>
        /// The signal's least significant bit, numbered as MessageLayoutGrid labels the bits.
        /// </summary>
        [Editor(typeof(SignalOffsetEditor), typeof(UITypeEditor))]
        public int StartBit { get; set; }

        public int Length { get; set; }

        public double Resolution { get; set; } = 1;

        public double PhysicsOffsetValue { get; set; }

        /// <summary>
        /// Follows StartBit and Length: StartBit for Intel, the signal's most significant bit for
        /// BigEndian.
        /// </summary>
        public int Offset
        {
            get
            {
                if (Byteorder != ByteOrder.BigEndian)
                    return StartBit;
                MessageCodec codec = new MessageCodec();
                return codec.bitReverse(codec.bitReverse(StartBit) - Length + 1);
            }
        }
    }
}
