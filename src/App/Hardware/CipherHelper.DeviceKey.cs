using SmartCore;
using SmartFrameWork;
using System;
using System.Windows.Forms;
using System.Management;

namespace App.Hardware
{
    sealed partial class CipherHelper
    {
        /// <summary>
        /// Builds the key in a fixed order of four slots plus a trailing pair. Each excluded source
        /// is filled from a hash of the key text so far, so every slot still adds text. Reordering
        /// the blocks or changing byte indices changes every key already issued.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static string AssembleKey(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth)
        {
            string key;
            byte[] firstBytes;
            byte[] secondBytes;
            byte[] keyBytesA;
            byte[] thirdBytes;
            byte[] keyBytesB;
            byte[] fourthBytes;
            byte[] keyBytesC;
            byte[] finalBytes;
            key = StringTable.Strings.Get(1439);
            // Runs before any source is read, so every read in this call sees initialized sources.
            InitializeSources(true);
            if (includeFirst)
            {
                // Bytes 3 and 11 are taken from each included source's hash. ComputeHash must return at
                // least 16 bytes, because the fallback branches read index 15.
                firstBytes = ComputeHash(CStrByte(GetKeySeed(), GetFirstIdPart()));
                key += firstBytes[3].ToString(StringTable.Strings.Get(1422));
                key += firstBytes[11].ToString(StringTable.Strings.Get(1422)) + StringTable.Strings.Get(1416);
            }
            else
            {
                // This replaces the key rather than appending to it, so the starting value is
                // dropped when the first source is excluded.
                key = StringTable.Strings.Get(1430);
            }
            if (includeSecond)
            {
                secondBytes = ComputeHash(CStrByte(GetKeySeed(), GetSecondIdPart()));
                key += secondBytes[3].ToString(StringTable.Strings.Get(1422));
                key += secondBytes[11].ToString(StringTable.Strings.Get(1422)) + StringTable.Strings.Get(1416);
            }
            else
            {
                // The fallback hashes the key built so far. Its bytes therefore depend on every
                // earlier slot, not on hardware.
                keyBytesA = ComputeHash(CStrByte(GetKeySeed(), key));
                key += keyBytesA[15].ToString(StringTable.Strings.Get(1422));
                key += keyBytesA[7].ToString(StringTable.Strings.Get(1422)) + StringTable.Strings.Get(1416);
            }
            if (includeThird)
            {
                thirdBytes = ComputeHash(CStrByte(GetKeySeed(), GetThirdIdPart()));
                key += thirdBytes[3].ToString(StringTable.Strings.Get(1422));
                key += thirdBytes[11].ToString(StringTable.Strings.Get(1422)) + StringTable.Strings.Get(1416);
            }
            else
            {
                // Uses indices 2 and 14, not the 15 and 7 of the slot above, so two excluded slots
                // in a row still add different bytes.
                keyBytesB = ComputeHash(CStrByte(GetKeySeed(), key));
                key += keyBytesB[2].ToString(StringTable.Strings.Get(1422));
                key += keyBytesB[14].ToString(StringTable.Strings.Get(1422)) + StringTable.Strings.Get(1416);
            }
            if (includeFourth)
            {
                fourthBytes = ComputeHash(CStrByte(GetKeySeed(), GetFourthIdPart()));
                key += fourthBytes[3].ToString(StringTable.Strings.Get(1422));
                key += fourthBytes[11].ToString(StringTable.Strings.Get(1422)) + StringTable.Strings.Get(1416);
            }
            else
            {
                keyBytesC = ComputeHash(CStrByte(GetKeySeed(), key));
                key += keyBytesC[1].ToString(StringTable.Strings.Get(1422));
                key += keyBytesC[9].ToString(StringTable.Strings.Get(1422)) + StringTable.Strings.Get(1416);
            }
            // The last pair hashes the whole assembled key. Any change to an earlier slot also
            // changes these two bytes.
            finalBytes = ComputeHash(CStrByte(GetKeySeed(), key));
            key += finalBytes[1].ToString(StringTable.Strings.Get(1422));
            // No separator follows the final pair, unlike the slots above.
            key += finalBytes[9].ToString(StringTable.Strings.Get(1422));
            return key;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static string ReadPrimaryDeviceId()
        {
            // The ready flag is set before the lookup, so a failed or empty lookup is not retried.
            // Later calls return whatever was cached.
            if (!cachedText1Ready)
            {
                cachedText1Ready = true;
                try
                {
                    string serial = string.Empty;
                    System.Management.ManagementClass managementClass = new System.Management.ManagementClass(StringTable.Strings.Get(1444));
                    System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
                    foreach (System.Management.ManagementObject device in instances)
                    {
                        // A device that throws while being read is skipped, and the loop moves on
                        // to the next device.
                        try
                        {
                            // Once a serial is accepted the loop breaks, so this guard only
                            // matters while nothing has been accepted.
                            if (serial == string.Empty)
                            {
                                // Devices that lack the property, or have a null value, are
                                // skipped before any filter runs.
                                if (device.Properties[StringTable.Strings.Get(1478)] == null || device.Properties[StringTable.Strings.Get(1478)].Value == null) continue;
                                serial = device.Properties[StringTable.Strings.Get(1478)].Value.ToString();
                                if (serial.Length > 0 && serial.IndexOf(StringTable.Strings.Get(1504)) >= 0)
                                {
                                    serial = "";
                                }
                                if (device.Properties[StringTable.Strings.Get(1522)] != null && device.Properties[StringTable.Strings.Get(1522)].Value != null && device.Properties[StringTable.Strings.Get(1522)].Value.ToString().ToUpper().IndexOf(StringTable.Strings.Get(1544)) >= 0)
                                {
                                    serial = "";
                                }
                                if (device.Properties[StringTable.Strings.Get(1566)] != null && device.Properties[StringTable.Strings.Get(1566)].Value != null)
                                {
                                    if (device.Properties[StringTable.Strings.Get(1566)].Value.ToString() == StringTable.Strings.Get(1596)) serial = "";
                                    if (device.Properties[StringTable.Strings.Get(1566)].Value.ToString() == StringTable.Strings.Get(1606)) serial = "";
                                }
                                // The first device that passes every filter wins. A rejected
                                // serial is reset to empty so the next device is tried.
                                if (serial.Length != 0) break;
                                serial = string.Empty;
                            }
                        }
                        catch
                        {
                        }
                    }
                    // When no device qualifies, a fixed fallback string is used, so the result is
                    // never empty from this path.
                    if (serial == string.Empty) serial = StringTable.Strings.Get(1430);
                    cachedDeviceId = serial;
                    if (cachedDeviceId.ToString().Length > 0)
                    {
                        // Only the text after the last backslash is kept. For example, "A\B\C"
                        // becomes "C", and a value with no backslash is kept whole.
                        string[] parts = cachedDeviceId.ToString().Split(new char[] { '\\' });
                        cachedDeviceId = parts[parts.Length - 1];
                    }
                }
                catch
                {
                    // Any failure in the query itself caches a separate fallback value.
                    cachedDeviceId = StringTable.Strings.Get(1389);
                }
            }
            return (string)cachedDeviceId;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static string ReadSecondaryDeviceId()
        {
            if (!cachedText2Ready)
            {
                cachedText2Ready = true;
                try
                {
                    string serial = string.Empty;
                    System.Management.ManagementClass managementClass = new System.Management.ManagementClass(StringTable.Strings.Get(1444));
                    System.Management.ManagementObjectCollection instances = managementClass.GetInstances();
                    foreach (System.Management.ManagementObject device in instances)
                    {
                        try
                        {
                            if (serial == string.Empty)
                            {
                                if (device.Properties[StringTable.Strings.Get(1478)] == null || device.Properties[StringTable.Strings.Get(1478)].Value == null) continue;
                                serial = device.Properties[StringTable.Strings.Get(1478)].Value.ToString();
                                if (serial.Length > 0 && serial.IndexOf(StringTable.Strings.Get(1504)) >= 0)
                                {
                                    serial = "";
                                }
                                if (device.Properties[StringTable.Strings.Get(1566)] != null && device.Properties[StringTable.Strings.Get(1566)].Value != null)
                                {
                                    if (device.Properties[StringTable.Strings.Get(1566)].Value.ToString() == StringTable.Strings.Get(1596)) serial = "";
                                    if (device.Properties[StringTable.Strings.Get(1566)].Value.ToString() == StringTable.Strings.Get(1606)) serial = "";
                                }
                                if (serial.Length != 0) break;
                                serial = string.Empty;
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (serial == string.Empty) serial = StringTable.Strings.Get(1430);
                    cachedPnpId = serial;
                    if (cachedPnpId.ToString().Length > 0)
                    {
                        string[] parts = cachedPnpId.ToString().Split(new char[] { '\\' });
                        cachedPnpId = parts[parts.Length - 1];
                    }
                }
                catch
                {
                    cachedPnpId = StringTable.Strings.Get(1389);
                }
            }
            return (string)cachedPnpId;
        }

        /// <summary>
        /// Reads the four sources once, so each is cached before the key is built.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InitializeSources(bool fillCaches)
        {
            if (fillCaches)
            {
                GetFirstIdPart();
                GetSecondIdPart();
                GetThirdIdPart();
                GetFourthIdPart();
            }
        }

        /// <summary>
        /// The text bytes of seed followed by text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object CStrByte(object seed, object text)
        {
            return GetTextBytes(GetTextEncoding(), ConcatObjects(seed, text));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetKeySeed()
        {
            return ColorCodec.LoadLookupText();
        }
    }
}
