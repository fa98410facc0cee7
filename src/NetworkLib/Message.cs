/*
 * Holds the editable description of one bus message: a hex ID kept as text, length, DLC, name,
 * description, a timestamp and a byte order. The attributes group these properties, order them
 * into columns and map them to XML attributes. Time is kept out of both XML and the property grid.
 * Only the Name setter raises a change notification through the Observable base. New instances
 * default to length 8, DLC 8 and Intel byte order. The static constructor validates the license
 * once, before first use.
 */
using SmartCore;
using SmartFrameWork;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace NetworkLib
{
	[global::System.ComponentModel.LicenseProvider(typeof(global::LicenseTypes.CodecLicenseProvider))]
	public class Message:Observable,Identifier
	{
		private string messageid;

		private int messageLength;

		private int dlc;

		private string name;

		private string description;

		private DateTime time;

		private ByteOrder byteorder;
        /// <summary>
        /// Parses MessageId as base-16 after trimming spaces, so "1A3" gives 419, and Convert also
        /// accepts a "0x" prefix. A null ID throws NullReferenceException, non-hex text throws
        /// FormatException, and a value above uint.MaxValue throws OverflowException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public uint GetID()
		{
			return Convert.ToUInt32(MessageId.Trim(), 16);
		}
		/// <summary>
		/// The setter stores the text unchecked, so a malformed ID only fails later in GetID.
		/// </summary>
		[GroupAttribute("Basic")]
		[ColumnAttribute(1)]
		[XmlAttribute]
		[TextAttribute("Message ID(0x)")]
		public string MessageId
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.messageid;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.messageid = value;
			}
		}
		[GroupAttribute("Basic")]
		[TextAttribute("Length")]
		[XmlAttribute]
		[ColumnAttribute(2)]
		public int MessageLength
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.messageLength;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.messageLength = value;
			}
		}
		[TextAttribute("DLC")]
		[GroupAttribute("Basic")]
		[XmlAttribute]
		[ColumnAttribute(2)]
		public int DLC
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.dlc;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.dlc = value;
			}
		}
		[TextAttribute("Name")]
		[GroupAttribute("Basic")]
		[ColumnAttribute(0)]
		[XmlAttribute]
		public virtual string Name
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.name;
			}
			// Only this setter notifies observers, so views bound to other properties will not
			// refresh when those properties change.
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.name = value;
				base.NofityPropertyChanged(StringTable.Strings.Get(316));
			}
		}
		[TextAttribute("Description")]
		[GroupAttribute("Basic")]
		[XmlAttribute]
		public string Description
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.description;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.description = value;
			}
		}
		[Browsable(false)]
		[XmlIgnore]
		public DateTime Time
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.time;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.time = value;
			}
		}
		[GroupAttribute("Basic")]
		[XmlAttribute]
		[TextAttribute("Byte Order")]
		public virtual ByteOrder Byteorder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.byteorder;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.byteorder = value;
			}
		}
        /// <summary>
        /// Prepare runs first, then the defaults are set: 8 bytes of length and DLC, and Intel byte
        /// order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]

        public Message()
		{
			ReportFault();
			messageLength = 8;
			dlc = 8;
			byteorder = ByteOrder.Intel;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]

		static Message()
		{
			ValidateLicense(GetTypeOf(typeof(Message).TypeHandle));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReportFault()
		{
			App.Startup.Initializer.Prepare();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetTypeOf(RuntimeTypeHandle e)
		{
			return Type.GetTypeFromHandle(e);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ValidateLicense(Type e)
		{
			LicenseManager.Validate(e);
		}
	}
}
