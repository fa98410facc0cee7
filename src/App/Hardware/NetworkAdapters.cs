/*
 * Collects machine-identifying values and loads a key file. GetMacAddresses asks the Windows IP
 * helper for its adapter list and turns each adapter's hardware address into a string.
 * GetDriveSerial probes numbered device paths in turn with a storage property query and returns
 * the first non-empty serial it finds. The structs mirror the native layouts those calls read or
 * fill, so their field order and sizes have to match. KeyFileLoader starts with 32 random key
 * bytes; LoadKeyFile then replaces them with either the raw contents of a 32-byte file or a base64
 * key and an RSA XML tag read from a text file's first line. Each method swallows its own failures
 * and leaves partial or default results.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace App.Hardware
{
    internal sealed partial class CipherHelper
    {
        internal partial class NetworkAdapters
        {
            /// <summary>
            /// The call writes a linked list of AdapterInfoBlock records into the buffer. Through
            /// bufferLength it reports the size it needs when the given buffer is too small.
            /// </summary>
            [DllImport("iphlpapi.dll", EntryPoint = "GetAdaptersInfo")]
            private static extern int GetAdaptersInfo(IntPtr adapterInfo, ref long bufferLength);

            /// <summary>
            /// Returns one string per adapter, in list order. After a failure the array is empty,
            /// or it holds only the adapters read before an exception.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string[] GetMacAddresses()
            {
                List<string> addresses = new List<string>();
                string address = string.Empty;
                try
                {
                    // The first attempt sizes the buffer for a single adapter record. With more
                    // adapters the call returns non-zero and writes the size it needs into
                    // bufferLength.
                    long bufferLength = Marshal.SizeOf(typeof(AdapterInfoBlock));
                    IntPtr buffer = Marshal.AllocHGlobal(new IntPtr(bufferLength));
                    int result = GetAdaptersInfo(buffer, ref bufferLength);
                    // Result 111 is the only code that triggers a retry. The block is resized to
                    // the length reported by the first call, and the call is repeated once. Any
                    // other non-zero result skips the walk.
                    if (result == 111)
                    {
                        // ReAllocHGlobal may move the block, so buffer is reassigned before the
                        // second call uses it.
                        buffer = Marshal.ReAllocHGlobal(buffer, new IntPtr(bufferLength));
                        result = GetAdaptersInfo(buffer, ref bufferLength);
                    }
                    if (result == 0)
                    {
                        // Each record's Next points to the following record inside the same block,
                        // and a zero pointer ends the list. On success at least one record is
                        // read.
                        IntPtr current = buffer;
                        AdapterInfoBlock info;
                        do
                        {
                            // Reset for every adapter, so one adapter's bytes never carry over
                            // into the next string.
                            address = string.Empty;
                            info = (AdapterInfoBlock)Marshal.PtrToStructure(current, typeof(AdapterInfoBlock));
                            // Only the first AddressLength bytes of the address array are used, so
                            // adapters with shorter addresses give shorter strings. Each byte is
                            // formatted on its own and the results are joined without separators.
                            for (int index = 0; index < (long)info.AddressLength; index++)
                            {
                                address += info.Address[index].ToString(StringTable.Strings.Get(1422));
                            }
                            addresses.Add(address);
                            current = info.Next;
                        }
                        while (current != IntPtr.Zero);
                        // The records link into this block, so it is freed only after the walk has
                        // followed the last Next pointer.
                        Marshal.FreeHGlobal(buffer);
                    }
                    // On a failed call the block is still allocated and is freed here. result does
                    // not change after the success branch, so the block is never freed twice.
                    if (result != 0)
                    {
                        Marshal.FreeHGlobal(buffer);
                    }
                }
                catch
                {
                }
                return addresses.ToArray();
            }
        }

        /// <summary>
        /// One adapter of the list GetAdaptersInfo fills, laid out as Windows' IP_ADAPTER_INFO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct AdapterInfoBlock
        {
            /// <summary>
            /// Zero on the last record; this is the value that stops the walk in GetMacAddresses.
            /// </summary>
            public IntPtr Next;
            public int ComboIndex;
            /// <summary>
            /// The fixed character counts make the marshaler reserve the same number of bytes as
            /// the native record. Changing a count shifts every later field.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string AdapterName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
            public string Description;
            public uint AddressLength;
            /// <summary>
            /// Always 8 bytes in size. Only the first AddressLength of them hold the adapter's
            /// address.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Address;
            public int Index;
            public uint Type;
            public uint DhcpEnabled;
            public IntPtr CurrentIpAddress;
            public AddressText IpAddressList;
            public AddressText GatewayList;
            public AddressText DhcpServer;
            /// <summary>
            /// A bool field marshals as a 4-byte value by default, which keeps the following fields
            /// at their native offsets.
            /// </summary>
            public bool HaveWins;
            public AddressText PrimaryWinsServer;
            public AddressText SecondaryWinsServer;
            public long LeaseObtained;
            public long LeaseExpires;
        }

        /// <summary>
        /// Windows' IP_ADDR_STRING: one entry of an address list.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        internal struct AddressText
        {
            /// <summary>
            /// Links to the next entry of the same address list, or zero for the last one.
            /// </summary>
            public IntPtr Next;
            /// <summary>
            /// Both strings are read from fixed 16-character buffers inside the entry.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string IpAddress;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string IpMask;
            public int Context;
        }

        /// <summary>
        /// The value 0 is written into the query's first field.
        /// </summary>
        internal enum QueryScope
        {
            StorageDeviceProperty = 0
        }

        /// <summary>
        /// The value 0 is written into the query's second field.
        /// </summary>
        internal enum QueryType
        {
            PropertyStandardQuery = 0
        }

        /// <summary>
        /// Windows' STORAGE_PROPERTY_QUERY.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct DeviceQueryRequest
        {
            public QueryScope PropertyId;
            public QueryType Query;
            /// <summary>
            /// A single placeholder byte, so the marshaled size covers the native trailing
            /// parameter array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] AdditionalParameters;
        }

        /// <summary>
        /// The head of Windows' STORAGE_DEVICE_DESCRIPTOR; the offsets count from its start.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct StringOffsetHeader
        {
            public uint Version;
            public uint Size;
            public byte DeviceType;
            public byte DeviceTypeModifier;
            public byte RemovableMedia;
            public byte CommandQueueing;
            /// <summary>
            /// Each offset counts bytes from the start of the returned buffer. GetDriveSerial
            /// treats zero as "no string present".
            /// </summary>
            public uint VendorIdOffset;
            public uint ProductIdOffset;
            public uint ProductRevisionOffset;
            public uint SerialNumberOffset;
        }

        internal class DiskSerialReader
        {
            /// <summary>
            /// The result is compared against -1 to decide whether the device was opened.
            /// </summary>
            [DllImport("kernel32.dll", EntryPoint = "CreateFile")]
            private static extern IntPtr CreateFile(
                string fileName,               // pointer to name of the file
                uint desiredAccess,            // access (read-write) mode
                int shareMode,                 // share mode
                IntPtr securityAttributes,     // pointer to security attributes
                int creationDisposition,       // how to create
                int flagsAndAttributes,        // file attributes
                IntPtr templateFile            // handle to file with attributes to copy
                );

            [DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
            private static extern bool CloseHandle(
                IntPtr handle
                );

            [DllImport("kernel32.dll", EntryPoint = "DeviceIoControl", SetLastError = true)]
            internal static extern bool DeviceIoControl(
                IntPtr device,
                uint ioControlCode,
                IntPtr inBuffer,
                uint inBufferSize,
                [Out] IntPtr outBuffer,
                uint outBufferSize,
                ref uint bytesReturned,
                IntPtr overlapped
                );

            /// <summary>
            /// Tries device indices 0 to 15 and returns the first non-empty serial. If no index
            /// yields one, or anything throws, it returns a fixed string from the string table.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static string GetDriveSerial()
            {
                try
                {
                    for (int drive = 0; drive < 16; drive++)
                    {
                        // The path is the table prefix followed by the decimal index, so index 3
                        // gives the prefix with "3" appended.
                        string path = string.Concat(StringTable.Strings.Get(2802), drive.ToString());
                        IntPtr handle;
                        // Only on Win32NT does each index get its own path. On other platforms
                        // every iteration opens the same fixed path, so the index has no effect
                        // there.
                        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                        {
                            handle = CreateFile(path, 0U, 3, IntPtr.Zero, 3, 0, IntPtr.Zero);
                        }
                        else
                        {
                            handle = CreateFile(StringTable.Strings.Get(2840), 0U, 0, IntPtr.Zero, 1, 0, IntPtr.Zero);
                        }
                        // When the open fails, no buffers are allocated for this index and the
                        // loop moves on.
                        if (handle != new IntPtr(-1))
                        {
                            // Only the two enum fields are set. Both are 0, selecting the device
                            // property with a standard query.
                            DeviceQueryRequest request = default(DeviceQueryRequest);
                            request.PropertyId = QueryScope.StorageDeviceProperty;
                            request.Query = QueryType.PropertyStandardQuery;
                            uint requestSize = (uint)Marshal.SizeOf(typeof(DeviceQueryRequest));
                            IntPtr inBuffer = Marshal.AllocHGlobal((int)requestSize);
                            Marshal.StructureToPtr(request, inBuffer, true);
                            // The reply lands in a fixed 1024-byte buffer, so both the header and
                            // the serial string must fit inside it.
                            IntPtr outBuffer = Marshal.AllocHGlobal(1024);
                            uint bytesReturned = 0U;
                            if (DeviceIoControl(handle, 2954240U, inBuffer, requestSize, outBuffer, 1024U, ref bytesReturned, IntPtr.Zero))
                            {
                                // Only the header at the start of the reply is mapped. The strings
                                // are reached by adding their offsets to the buffer's address.
                                StringOffsetHeader header = (StringOffsetHeader)Marshal.PtrToStructure(outBuffer, typeof(StringOffsetHeader));
                                long baseAddress = outBuffer.ToInt64();
                                string serial = string.Empty;
                                if (header.SerialNumberOffset != 0U)
                                {
                                    // For example, with SerialNumberOffset 100 the ANSI string is
                                    // read from the 101st byte of outBuffer up to the first zero
                                    // byte.
                                    serial = Marshal.PtrToStringAnsi(new IntPtr(baseAddress + header.SerialNumberOffset));
                                }
                                // An empty or missing serial does not end the search; the loop
                                // goes on to the next device index.
                                if (serial != null && serial.Length > 0)
                                {
                                    // The serial is already a managed string, so both buffers and
                                    // the handle are released before it is returned.
                                    Marshal.FreeHGlobal(outBuffer);
                                    Marshal.FreeHGlobal(inBuffer);
                                    CloseHandle(handle);
                                    return serial;
                                }
                            }
                            Marshal.FreeHGlobal(outBuffer);
                            Marshal.FreeHGlobal(inBuffer);
                        }
                        CloseHandle(handle);
                    }
                }
                catch
                {
                }
                return StringTable.Strings.Get(2868);
            }
        }

        internal sealed partial class KeyFileLoader
        {
            /// <summary>
            /// Holds a KeyHolder. It is stored as object and cast back by Verifier.
            /// </summary>
            private object keyStore;

            /// <summary>
            /// Backing store for Key. The constructor and LoadKeyFile both replace the array
            /// outright.
            /// </summary>
            private object keyBytes;

            /// <summary>
            /// The RSA XML text taken from a key file, or its export when LoadKeyFile rewrites it.
            /// </summary>
            private object keyTag;

            /// <summary>
            /// Set true only by the 32-byte binary path. The text path sets it false.
            /// </summary>
            private bool isLoaded;

            /// <summary>
            /// The key bytes: 32 random bytes until a key file is loaded.
            /// </summary>
            internal byte[] Key
            {
                get { return (byte[])keyBytes; }
                set { keyBytes = value; }
            }

            /// <summary>
            /// Returns the RSA object of the current KeyHolder. LoadKeyFile installs a new holder,
            /// so a reference taken earlier keeps pointing at the old key.
            /// </summary>
            internal RSACryptoServiceProvider Verifier
            {
                get { return ((KeyHolder)keyStore).Rsa; }
            }

            /// <summary>
            /// Starts the loader with a fresh random key.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private void InitializeEntropy()
            {
                keyBytes = new byte[32];
                FillRandomBytes(new RNGCryptoServiceProvider(), keyBytes);
            }

            /// <summary>
            /// These helpers take object parameters and cast them. An argument of the wrong type
            /// raises InvalidCastException at the cast.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void FillRandomBytes(object random, object bytes)
            {
                ((RandomNumberGenerator)random).GetBytes((byte[])bytes);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void LoadXmlKey(object rsa, object xml)
            {
                ((RSA)rsa).FromXmlString((string)xml);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ExportXmlKey(object rsa, bool includePrivate)
            {
                return ((RSA)rsa).ToXmlString(includePrivate);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static long GetStreamLength(object stream)
            {
                return ((Stream)stream).Length;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetReaderStream(object reader)
            {
                return ((BinaryReader)reader).BaseStream;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ReadBinaryBytes(object reader, int count)
            {
                return ((BinaryReader)reader).ReadBytes(count);
            }

            /// <summary>
            /// Holds the RSA key a key file's tag is loaded into.
            /// </summary>
            internal sealed class KeyHolder
            {
                internal readonly RSACryptoServiceProvider Rsa = new RSACryptoServiceProvider();
            }

            /// <summary>
            /// Leaves the loader with 32 random key bytes, an empty tag, a fresh KeyHolder and
            /// isLoaded false. Exceptions inside the try are swallowed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public KeyFileLoader()
            {
                InitializeEntropy();
                keyBytes = new byte[0];
                keyTag = "";
                try
                {
                    RNGCryptoServiceProvider random = new RNGCryptoServiceProvider();
                    keyBytes = new byte[32];
                    FillRandomBytes(random, keyBytes);
                    keyStore = new KeyHolder();
                    isLoaded = false;
                }
                catch
                {
                }
            }

            /// <summary>
            /// A file of exactly 32 bytes becomes the raw key. Any other length is read as text
            /// whose first line has the form base64key|rsaXml. Errors are ignored, and fields
            /// assigned before a failure keep their new values.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal void LoadKeyFile(string fileName)
            {
                string[] parts = default(string[]);
                try
                {
                    Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                    BinaryReader reader = new BinaryReader(stream);
                    bool isBinary = false;
                    // The length is taken from the reader's underlying stream. Only an exact
                    // length of 32 selects the binary path.
                    if (GetStreamLength(GetReaderStream(reader)) == 32L)
                    {
                        Key = new byte[GetStreamLength(GetReaderStream(reader))];
                        Key = (byte[])ReadBinaryBytes(reader, (int)GetStreamLength(GetReaderStream(reader)));
                        isBinary = true;
                        isLoaded = true;
                    }
                    // The binary reader and stream are closed before the text path reopens the
                    // file by name.
                    reader.Close();
                    stream.Close();
                    if (!isBinary)
                    {
                        isLoaded = false;
                        StreamReader textReader = new StreamReader(fileName);
                        try
                        {
                            string line = textReader.ReadLine();
                            // For example, the line "AAEC|<RSAKeyValue>…</RSAKeyValue>" gives key
                            // bytes 0, 1, 2 and the XML as the tag. Parts after a second '|' are
                            // ignored. A line without '|' throws at parts[1], and the catch
                            // swallows it.
                            parts = line.Split('|');
                            keyBytes = Convert.FromBase64String(parts[0]);
                            keyTag = parts[1];
                            // A fresh holder is created before loading, so the tag goes into a new
                            // RSA object rather than the one created by the constructor.
                            keyStore = new KeyHolder();
                            LoadXmlKey(Verifier, keyTag);
                            // When GetLength gives different values for the tag and for the
                            // public-only export, keyTag is replaced with the export that includes
                            // private parameters.
                            if (GetLength(keyTag) != GetLength(ExportXmlKey(Verifier, false)))
                            {
                                keyTag = ExportXmlKey(Verifier, true);
                            }
                        }
                        finally
                        {
                            if (textReader != null)
                            {
                                textReader.Dispose();
                            }
                        }
                    }
                }
                catch
                {
                }
            }
        }
    }
}
