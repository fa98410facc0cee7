using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using LicenseTypes;
using Xunit;

// The refusal test writes an expired first-use record; no other test may run meanwhile.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NetworkLib.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void TrialRefusesOnceItsDaysHavePassed()
        {
            string path = CodecLicenseProvider.RecordPath;
            CodecLicenseProvider provider = new CodecLicenseProvider();
            // This first call makes sure the record file exists before it is read and saved.
            provider.GetLicense(LicenseManager.CurrentContext, typeof(MessageCodec), null, true);
            string saved = File.ReadAllText(path);
            try
            {
                // A first use 30 days back is still licensed, while 31 days back is refused.
                File.WriteAllText(path, DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                Assert.NotNull(provider.GetLicense(LicenseManager.CurrentContext, typeof(MessageCodec), null, true));

                File.WriteAllText(path, DateTime.Today.AddDays(-31).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                Assert.Throws<LicenseException>(() => provider.GetLicense(LicenseManager.CurrentContext, typeof(MessageCodec), null, true));
                // With exceptions allowed a refusal throws; without them it gives null.
                Assert.Null(provider.GetLicense(LicenseManager.CurrentContext, typeof(MessageCodec), null, false));
            }
            finally
            {
                // The saved date is restored even when an assert fails.
                File.WriteAllText(path, saved);
            }
        }
    }
}
