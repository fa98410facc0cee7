using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Licensing;

namespace LicenseTypes
{
    /// <summary>
    /// Grants the trial licence of every licensed NetworkLib class. The first use is recorded once
    /// per user as a date; a licence is granted until TrialLimit.Trial_Days have passed since it.
    /// </summary>
    public class CodecLicenseProvider : LicenseProvider
    {
        /// <summary>
        /// The trial's limits, indexed by TrialLimit: days since the first use, and minutes one
        /// process may run.
        /// </summary>
        internal static readonly int[] Limits = { 30, 60 };

        internal static readonly string RecordPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NetworkLib", "trial.txt");

        private const string DateFormat = "yyyy-MM-dd";

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            if (!File.Exists(RecordPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(RecordPath));
                File.WriteAllText(RecordPath, DateTime.Today.ToString(DateFormat, CultureInfo.InvariantCulture));
            }
            // A record that cannot be read counts as expired.
            DateTime firstUse;
            bool readable = DateTime.TryParseExact(File.ReadAllText(RecordPath).Trim(), DateFormat,
                CultureInfo.InvariantCulture, DateTimeStyles.None, out firstUse);
            if (readable && DateTime.Today <= firstUse.AddDays(Limits[(int)TrialLimit.Trial_Days]))
            {
                return new TrialLicense(type);
            }
            if (allowExceptions)
            {
                throw new LicenseException(type, instance, "The NetworkLib trial has expired.");
            }
            return null;
        }

        private sealed class TrialLicense : License
        {
            private readonly string key;

            public TrialLicense(Type type)
            {
                key = type.FullName;
            }

            public override string LicenseKey
            {
                get { return key; }
            }

            public override void Dispose()
            {
            }
        }
    }
}
