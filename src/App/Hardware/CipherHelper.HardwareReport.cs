/*
 * Gathers a few machine facts and turns them into reports, identifiers and SHA-256 digests.
 * CollectHardwareReport reads the first instance of three WMI classes into sections of a GraphFile
 * and serializes it to bytes. CreateReportFile parses those bytes back into a GraphFile, and
 * SaveReportToFile writes that report to disk. BuildSystemId and BuildSystemKey join up to four
 * parts, three of which are read once and then kept in static fields. The hash helpers encode text
 * and hash it with SHA-256, falling back to a managed implementation when the provider cannot be
 * created, and return raw bytes, hex or Base64.
 */
using System.IO;
using System.Management;
using System.Security.Cryptography;

namespace App.Hardware
{
    internal sealed partial class CipherHelper
    {
        // 실제 하드웨어 정보를 가져옴....
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] CollectHardwareReport()
        {
            // The report starts empty, and each WMI block below adds at most one section to it.
            GraphFile report = new GraphFile();

            ManagementClass managementClass = new ManagementClass(StringTable.Strings.Get(1166));
            ManagementObjectCollection instances = managementClass.GetInstances();
            // Only the first instance is used because the loop breaks after one pass. A class with
            // no instances adds no section at all.
            foreach (ManagementObject item in instances)
            {
                ReportSection section = new ReportSection(StringTable.Strings.Get(1190));
                AddPropertyValue(section, item, StringTable.Strings.Get(1202));
                AddPropertyValue(section, item, StringTable.Strings.Get(1230));
                AddPropertyValue(section, item, StringTable.Strings.Get(1248));
                GraphFile.AddSection(GetSections(report), section);
                break;
            }

            // The same pattern repeats for a second class, this time reading a single property
            // into its section.
            managementClass = new ManagementClass(StringTable.Strings.Get(1286));
            instances = managementClass.GetInstances();
            foreach (ManagementObject item in instances)
            {
                ReportSection section = new ReportSection(StringTable.Strings.Get(1320));
                AddPropertyValue(section, item, StringTable.Strings.Get(1202));
                GraphFile.AddSection(GetSections(report), section);
                break;
            }

            // The third class contributes three properties. Its first key is the same one read in
            // both earlier sections.
            managementClass = new ManagementClass(StringTable.Strings.Get(1334));
            instances = managementClass.GetInstances();
            foreach (ManagementObject item in instances)
            {
                ReportSection section = new ReportSection(StringTable.Strings.Get(1368));
                AddPropertyValue(section, item, StringTable.Strings.Get(1202));
                AddPropertyValue(section, item, StringTable.Strings.Get(316));
                AddPropertyValue(section, item, StringTable.Strings.Get(1390));
                GraphFile.AddSection(GetSections(report), section);
                break;
            }

            // The finished report is written as text into memory, and the stream's bytes are the
            // method's result.
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            SaveReport(report, writer);
            return stream.ToArray();
        }

        private static void AddPropertyValue(ReportSection section, ManagementObject source, string key)
        {
            object value = source.Properties[key].Value;
            // A property whose value is null is still written, as an empty string, so every
            // requested key appears in the section.
            if (value != null)
                GraphFile.UpdateSetting(section, key, value.ToString(), "");
            else
                GraphFile.UpdateSetting(section, key, "", "");
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ComputeSha256Hex(object text)
        {
            // The text becomes bytes through the encoding GetTextEncoding returns, so the digest
            // depends on that encoding as well as on the text.
            byte[] data = (byte[])GetTextBytes(GetTextEncoding(), text);
            HashAlgorithm hash = null;
            // If the provider-based SHA-256 cannot be constructed, the managed implementation is
            // used instead. Both give the same 32-byte digest for the same bytes.
            try
            {
                hash = new SHA256CryptoServiceProvider();
            }
            catch
            {
                hash = (HashAlgorithm)CreateFallbackHash();
            }

            byte[] digest = hash.ComputeHash(data);
            // The 32 digest bytes become 64 upper-case hex characters.
            return (string)BytesToHex(digest);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] ComputeSha256Bytes(object text)
        {
            byte[] data = (byte[])GetTextBytes(GetTextEncoding(), text);
            HashAlgorithm hash = null;
            try
            {
                hash = new SHA256CryptoServiceProvider();
            }
            catch
            {
                hash = (HashAlgorithm)CreateFallbackHash();
            }

            // Returns the 32 digest bytes as they are, with no text conversion.
            return hash.ComputeHash(data);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static byte[] ComputeSha256AndClear(object text)
        {
            byte[] data = (byte[])GetTextBytes(GetTextEncoding(), text);
            ProcessBuffer(data);
            HashAlgorithm hash = null;
            try
            {
                hash = new SHA256CryptoServiceProvider();
            }
            catch
            {
                hash = (HashAlgorithm)CreateFallbackHash();
            }

            return hash.ComputeHash(data);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string ComputeSha256Text(object text)
        {
            byte[] data = (byte[])GetTextBytes(GetTextEncoding(), text);
            HashAlgorithm hash = null;
            try
            {
                hash = new SHA256CryptoServiceProvider();
            }
            catch
            {
                hash = (HashAlgorithm)CreateFallbackHash();
            }

            byte[] digest = hash.ComputeHash(data);
            // Base64 of 32 bytes is 44 characters, ending in a single '=' pad because 32 is not a
            // multiple of 3.
            return (string)ToHashText(digest);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SaveReportToFile(object path)
        {
            // The report is collected, serialized and parsed back, then serialized again below.
            // The file therefore holds what GraphFile writes after a full round trip.
            GraphFile report = (GraphFile)CreateReportFile();
            byte[] data = (byte[])GetReportBytes(report);
            // FileMode.Create replaces any existing file at the path, so the file ends up holding
            // only the new data.
            FileStream file = new FileStream((string)path, FileMode.Create, FileAccess.ReadWrite);
            file.Write(data, 0, data.Length);
            file.Close();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string BuildSystemId(bool useFirst, bool useSecond, bool useThird, bool useFourth)
        {
            // Parts are joined in a fixed order, first to fourth, and the separator is placed only
            // when the result so far is non-empty. With only useSecond and useFourth set, the
            // result is drive serial, separator, host name. With no flags set it is the empty
            // string.
            string id = "";
            if (useFirst)
                id = (string)GetFirstIdPart();

            if (useSecond)
            {
                if (id.Length > 0)
                    id = string.Concat(id, StringTable.Strings.Get(1416));
                id = string.Concat(id, GetSecondIdPart());
            }

            if (useThird)
            {
                if (id.Length > 0)
                    id = string.Concat(id, StringTable.Strings.Get(1416));
                id = string.Concat(id, GetThirdIdPart());
            }

            if (useFourth)
            {
                if (id.Length > 0)
                    id = string.Concat(id, StringTable.Strings.Get(1416));
                id = string.Concat(id, GetFourthIdPart());
            }

            return id;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string BuildSystemKey(bool useFirst, bool useSecond, bool useThird, bool useFourth)
        {
            // This matches BuildSystemId except that the first part comes from GetFirstKeyPart.
            // The other three parts and the separator are shared, so the two strings differ only
            // in their first segment, and only when useFirst is set.
            string key = "";
            if (useFirst)
                key = (string)GetFirstKeyPart();

            if (useSecond)
            {
                if (key.Length > 0)
                    key = string.Concat(key, StringTable.Strings.Get(1416));
                key = string.Concat(key, GetSecondIdPart());
            }

            if (useThird)
            {
                if (key.Length > 0)
                    key = string.Concat(key, StringTable.Strings.Get(1416));
                key = string.Concat(key, GetThirdIdPart());
            }

            if (useFourth)
            {
                if (key.Length > 0)
                    key = string.Concat(key, StringTable.Strings.Get(1416));
                key = string.Concat(key, GetFourthIdPart());
            }

            return key;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSections(object report)
        {
            // Returns the report's Sections, the collection CollectHardwareReport passes to
            // GraphFile.AddSection.
            return ((GraphFile)report).Sections;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SaveReport(object report, object writer)
        {
            ((GraphFile)report).Save((TextWriter)writer);
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateFallbackHash()
        {
            // Called from the catch blocks of the hash helpers when SHA256CryptoServiceProvider
            // cannot be constructed.
            return new SHA256Managed();
        }

        /// <summary>
        /// Two upper-case hex digits a byte.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object BytesToHex(object value)
        {
            // BitConverter gives "0A-FF" for the bytes 0x0A and 0xFF, and removing the dashes
            // leaves "0AFF".
            return System.BitConverter.ToString((byte[])value).Replace("-", "");
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToHashText(object value)
        {
            return System.Convert.ToBase64String((byte[])value);
        }

        /// <summary>
        /// Clears the buffer in place.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ProcessBuffer(byte[] data)
        {
            // Every element from index 0 to the array's end is set to zero.
            System.Array.Clear(data, 0, data.Length);
        }

        /// <summary>
        /// The SHA-256 digest of a byte array, 32 bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte[] ComputeHash(object bytes)
        {
            // Unlike the helpers above, this takes bytes directly, skips text encoding and has no
            // fallback. The hash object is disposed when the block ends.
            using (SHA256 hash = SHA256.Create())
            {
                return hash.ComputeHash((byte[])bytes);
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CreateReportFile()
        {
            // A new instance is created only to collect the report, since CollectHardwareReport is
            // an instance method. Its bytes are then read back as text into a new GraphFile.
            byte[] data = new CipherHelper().CollectHardwareReport();
            return new GraphFile(new StreamReader(new MemoryStream(data)));
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetReportBytes(object report)
        {
            MemoryStream stream = new MemoryStream();
            // This uses the same serialization as the end of CollectHardwareReport, applied to an
            // existing report object.
            SaveReport(report, new StreamWriter(stream));
            return stream.ToArray();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFirstIdPart()
        {
            return ReadPrimaryDeviceId();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFirstKeyPart()
        {
            return ReadSecondaryDeviceId();
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSecondIdPart()
        {
            // The drive serial is read on the first call only and then kept in a static field that
            // later calls return.
            if (!cachedText5Ready)
            {
                cachedText5Ready = true;
                cachedDriveSerial = DiskSerialReader.GetDriveSerial();
            }
            return cachedDriveSerial;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetThirdIdPart()
        {
            if (!cachedText7Ready)
            {
                cachedText7Ready = true;
                string[] addresses = NetworkAdapters.GetMacAddresses();
                // Only the first MAC address is kept. With an empty list the part is the empty
                // string, which still gets a separator in BuildSystemId when an earlier part is
                // non-empty.
                cachedMacAddress = addresses.Length > 0 ? addresses[0] : string.Empty;
            }
            return cachedMacAddress;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetFourthIdPart()
        {
            if (!cachedText4Ready)
            {
                cachedText4Ready = true;
                // The host name is read once per process, so a later rename of the machine is not
                // seen by these identifiers.
                cachedHostName = System.Environment.MachineName;
            }
            return cachedHostName;
        }
    }
}
