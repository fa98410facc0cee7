/*
 * Holds a physical signal encoding's range, scaling factor, offset and unit, plus the signals and
 * text values linked to it; a license check in the static constructor runs before first use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using SmartFrameWork;

namespace NetworkLib
{
	[LicenseProvider(typeof(LicenseTypes.CodecLicenseProvider))]
	public class PhyscialEncodingValue : IEncodingValue
	{
		public SigType Type { get; }

		public string EnumDescription { get; } = "";

		/// <summary>
		/// No constructor sets this, so it stays -1 and EnumDescription stays empty.
		/// </summary>
		public int EnumValue { get; } = -1;

		public int Min { get; }

		public int Max { get; }

		public double Factor { get; }

		public double Offset { get; }

		public string Unit { get; } = "";

		/// <summary>
		/// Being a HashSet, adding the same signal twice keeps one entry.
		/// </summary>
		public ICollection<BusDataElement> Signals { get; } = new HashSet<BusDataElement>();

		public ICollection<string> Values { get; set; } = new List<string>();

		public override string ToString()
		{
			// Signals and Values are left out of the text.
			return string.Format("Type=> {0},MIN=> {1},MAX=> {2},Factor=> {3},Offset=> {4},Unit=> {5}", new object[]
			{
				this.Type,
				this.Min,
				this.Max,
				this.Factor,
				this.Offset,
				this.Unit
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PhyscialEncodingValue(int _min, int _max, double _factor, double _offset, string _unit = "")
		{
			// Every instance built here is Physical.
			this.Type = SigType.Physical;
			this.Min = _min;
			this.Max = _max;
			this.Factor = _factor;
			this.Offset = _offset;
			this.Unit = _unit;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static PhyscialEncodingValue()
		{
			LicenseManager.Validate(typeof(PhyscialEncodingValue));
		}
	}
}
