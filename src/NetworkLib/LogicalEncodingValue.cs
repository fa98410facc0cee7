/*
 * Describes one logical (enumerated) signal value as an immutable pair of an integer and a
 * non-empty description, while the numeric scaling fields hold fixed placeholder values. License
 * validation runs once, in the static constructor, before the type can be used. Every instance
 * constructor first calls the startup Prepare hook, then rejects a missing description. ToString
 * builds its text from Type, EnumValue and EnumDescription using a format taken from the string
 * table. All fields are readonly and exposed only through getters, so a value cannot change after
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;


namespace NetworkLib
{
    /// <summary>
    /// Names the provider that LicenseManager.Validate consults when the static constructor checks
    /// this type.
    /// </summary>
    [global::System.ComponentModel.LicenseProvider(typeof(global::LicenseTypes.CodecLicenseProvider))]
    public class LogicalEncodingValue : IEncodingValue
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly SigType type;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int min;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int max;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly double factor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly double offset;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string unit;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly int enumValue;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly string enumDescription;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private readonly ICollection<BusDataElement> signals;

        public SigType Type
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => type;
        }

        public int Min
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => min;
        }

        public int Max
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => max;
        }

        public double Factor
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => factor;
        }
        public double Offset
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => offset;
        }
        public string Unit
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => unit;
        }

        public int EnumValue
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => enumValue;
        }

        public string EnumDescription
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => enumDescription;
        }

        public ICollection<BusDataElement> Signals
        {
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get => signals;
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LogicalEncodingValue(int _value, string _description)
        {
            // Prepare runs before any field is set, so startup initialization still happens when
            // the description check below throws.
            ReportFault();
            type = SigType.Logical;
            // A logical value has no scaling, so min, max, factor and offset are filled with -1
            // and unit with an empty string; readers get these constants, not a real range.
            min = -1;
            max = -1;
            factor = -1D;
            offset = -1D;
            unit = "";
            // Both a null and an empty description are rejected. Because this throws, no instance
            // exists with a missing description, and enumValue is never stored for a bad call.
            if (IsEmptyDescription(_description))
                throw new ArgumentException(global::StringTable.Strings.Get(108), global::StringTable.Strings.Get(190));
            enumDescription = _description;
            enumValue = _value;
        }

        /// <summary>
        /// Type, EnumValue and EnumDescription are passed in that order, so the format's indices 0,
        /// 1 and 2 map to them. A format that used index 3 or above would make string.Format throw
        /// FormatException.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
            => (string)FormatString(global::StringTable.Strings.Get(218), Type, EnumValue, EnumDescription);

        /// <summary>
        /// The static constructor runs once, before the first instance or static member use. If
        /// LicenseManager.Validate throws, every later use of the type fails with
        /// TypeInitializationException.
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
        /// The argument is cast to string, so a non-string object throws InvalidCastException,
        /// while null passes the cast and counts as empty.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEmptyDescription(object description)
        {
            return string.IsNullOrEmpty((string)description);
        }

        /// <summary>
        /// The format is cast to string and the three values fill placeholders 0 to 2.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object FormatString(object format, object first, object second, object third)
        {
            return string.Format((string)format, first, second, third);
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
