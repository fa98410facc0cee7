using System;
using System.IO;
using System.Xml.Serialization;
using NetworkLib;
using SmartCore;
using Xunit;

namespace NetworkLib.Tests
{
    public class MessageModelTests
    {
        [Fact]
        public void MessageDescribesAFrameAndSurvivesXml()
        {
            Message message = new Message();
            // A new message is 8 bytes long with DLC 8 and Intel order.
            Assert.Equal(8, message.MessageLength);
            Assert.Equal(8, message.DLC);
            Assert.Equal(ByteOrder.Intel, message.Byteorder);

            message.MessageId = " 1A3 ";
            // GetID trims spaces and reads hex with or without "0x": 0x1A3 = 419.
            Assert.Equal(419u, message.GetID());
            message.MessageId = "0x1A3";
            Assert.Equal(419u, message.GetID());

            int raised = 0;
            message.PropertyChanged += (sender, e) => raised++;
            message.Name = "EngineData";
            // One change of Name raises PropertyChanged once.
            Assert.Equal(1, raised);

            message.MessageLength = 6;
            message.DLC = 6;
            message.Byteorder = ByteOrder.BigEndian;
            XmlSerializer serializer = new XmlSerializer(typeof(Message));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, message);
            Message copy = (Message)serializer.Deserialize(new StringReader(xml.ToString()));
            // MessageId is kept as its text, so "0x1A3" comes back unchanged.
            Assert.Equal("0x1A3", copy.MessageId);
            Assert.Equal("EngineData", copy.Name);
            Assert.Equal(6, copy.MessageLength);
            Assert.Equal(6, copy.DLC);
            Assert.Equal(ByteOrder.BigEndian, copy.Byteorder);
        }

        [Fact]
        public void PhysicalValueListsItsScale()
        {
            PhyscialEncodingValue value = new PhyscialEncodingValue(0, 200, 2, -40, "C");
            Assert.Equal(SigType.Physical, value.Type);
            Assert.Equal("Type=> Physical,MIN=> 0,MAX=> 200,Factor=> 2,Offset=> -40,Unit=> C", value.ToString());
        }

        [Fact]
        public void LogicalValueNeedsADescription()
        {
            LogicalEncodingValue value = new LogicalEncodingValue(3, "On");
            Assert.Equal(3, value.EnumValue);
            Assert.Equal("On", value.EnumDescription);
            Assert.Equal(SigType.Logical, value.Type);
            // An empty or null description throws ArgumentException.
            Assert.Throws<ArgumentException>(() => new LogicalEncodingValue(1, ""));
            Assert.Throws<ArgumentException>(() => new LogicalEncodingValue(1, null));
        }

        [Fact]
        public void EverySectionGetsItsOwnName()
        {
            // Each new Section gets a distinct Name.
            Assert.NotEqual(new Section().Name, new Section().Name);
        }

        [Fact]
        public void NetworkManagerIsUsableWhileTheTrialLasts()
        {
            Assert.NotNull(new NetworkManager());
        }
    }
}
