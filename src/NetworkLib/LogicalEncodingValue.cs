using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace NetworkLib
{
    /// <summary>
    /// Each instance is checked through the component licensing system, and the static constructor
    /// below runs that check once, before the type is first used.
    /// </summary>
    [global::System.ComponentModel.LicenseProvider(typeof(global::LicenseTypes.CodecLicenseProvider))]
    public class LogicalEncodingValue : IEncodingValue
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly SigType m;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int n;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int p;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly double q;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly double r;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string s;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int t;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string u;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ICollection<BusDataElement> v;

        public SigType Type
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => m;
        }

        public int Min
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => n;
        }

        public int Max
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => p;
        }

        public double Factor
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => q;
        }
        public double Offset
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => r;
        }
        public string Unit
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => s;
        }

        public int EnumValue
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => t;
        }

        public string EnumDescription
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => u;
        }

        public ICollection<BusDataElement> Signals
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => v;
        }

        /// <summary>
        /// Builds one named value of a logical signal. Any int is accepted as the value. Duplicate
        /// values are not rejected here.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LogicalEncodingValue(int _value, string _description)
        {
            // Runs application start-up preparation before any field is set, so a failure there
            // stops construction before a half-built object exists.
            ReportFault();
            m = SigType.Logical;
            // Min, Max, Factor and Offset have no meaning for a logical value, so all four are
            // fixed at -1 rather than left at zero, which could pass for a real range or scale.
            n = -1;
            p = -1;
            q = -1D;
            r = -1D;
            // The unit is an empty string, never null, so callers can print it without a null
            // check.
            s = "";
            // A null or empty description throws ArgumentException, so every value that gets built
            // carries a readable name.
            if (IsEmptyDescription(_description))
                throw new ArgumentException(global::StringTable.Strings.Get(108), global::StringTable.Strings.Get(190));
            u = _description;
            t = _value;
        }

        /// <summary>
        /// Formats the type, the value and the description. The format string can only use
        /// placeholders 0 to 2; a higher index makes string.Format throw FormatException.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
            => (string)FormatString(global::StringTable.Strings.Get(218), Type, EnumValue, EnumDescription);

        /// <summary>
        /// LicenseManager.Validate throws when no valid licence is found. Inside a static
        /// constructor that surfaces as TypeInitializationException, and the type stays unusable
        /// for the rest of the application domain.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static LogicalEncodingValue()
            => ValidateLicense(GetTypeOf(typeof(LogicalEncodingValue).TypeHandle));
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        internal static void ReportFault()
        {
            global::App.Startup.Initializer.Prepare();
        }

        /// <summary>
        /// The argument is cast to string, so a non-string object throws InvalidCastException
        /// instead of counting as empty.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEmptyDescription(object e)
        {
            return string.IsNullOrEmpty((string)e);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FormatString(object e, object o, object x, object y)
        {
            return string.Format((string)e, o, x, y);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static global::System.Type GetTypeOf(global::System.RuntimeTypeHandle e)
        {
            return global::System.Type.GetTypeFromHandle(e);
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ValidateLicense(global::System.Type e)
        {
            global::System.ComponentModel.LicenseManager.Validate(e);
        }
    }
}
