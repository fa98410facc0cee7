/*
 * Encrypts and decrypts byte arrays, memory streams, files and UTF-8 text with Rijndael in CBC
 * mode. The key and IV come from one of two built-in pairs chosen by a useFallback flag, or from
 * the caller. Each cipher routine first holds its whole input in memory. It then builds a fresh
 * algorithm and transform, pushes the bytes through a CryptoStream that writes into a
 * MemoryStream, and returns that buffer. Most file methods only load a file into a MemoryStream
 * and hand it to EncryptStream or DecryptStreamWithSettings. The text methods add UTF-8 conversion
 * around that. The constructor loads the key and IV strings from StringTable, and every method
 * that uses them turns each character into one byte.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace App.Hardware
{
    internal sealed partial class CipherHelper
    {

        /// <summary>
        /// Loads the two key/IV pairs the cipher methods choose between: entries 920 and 988 are
        /// the primary key and IV, and entries 1024 and 1092 are the fallback key and IV; the field
        /// names do not follow that pairing.
        /// </summary>
        public CipherHelper()
        {
            primaryHex = StringTable.Strings.Get(920);
            keyHex = StringTable.Strings.Get(988);
            fallbackHex = StringTable.Strings.Get(1024);
            ivHex = StringTable.Strings.Get(1092);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void Initialize()
        {
            String text = StringTable.Strings.Get(862);
            // The body ends in return, so this runs at most once, and only when the table string
            // is exactly 12 characters long.
            while (GetLength(text) == 12)
            {
                    text = (String)ConcatObjects(text, StringTable.Strings.Get(914));
                return;
            }
        }


            static object cachedDeviceId;
            static bool cachedText1Ready = false;

            /// <summary>
            /// Loads the whole file and returns its bytes run through EncryptStream with the given
            /// key choice. The read share lets other readers keep the file open meanwhile.
            /// </summary>
            public byte[] ReadDecryptedFile(string path, bool useFallback)
            {
                using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    byte[] encBuffer = new byte[fileStream.Length];
                    fileStream.Read(encBuffer, 0, encBuffer.Length);
                    using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                    {
                        memoryStream.Write(encBuffer, 0, encBuffer.Length);
                        fileStream.Close();
                        // The MemoryStream's position is at the end after Write, which does not
                        // matter because EncryptStream takes its bytes with ToArray.
                        return EncryptStream(memoryStream, useFallback);
                    }
                }
            }
        
        static object cachedPnpId;
        static bool cachedText2Ready = false;

            /// <summary>
            /// Writes content as UTF-8, encrypted with the fallback pair, to outputPath.
            /// DecryptFileToText also uses the fallback pair, so a file written here reads back
            /// there.
            /// </summary>
            public void EncryptResourceToFile(string content, string outputPath)
            {
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    byte[] contentBytes = (byte[])GetTextBytes(GetTextEncoding(), content);
                    memoryStream.Write(contentBytes, 0, contentBytes.Length);
                    byte[] encBytes = EncryptStream(memoryStream, true);
                    // GetFullPath resolves a relative outputPath against the current directory, so
                    // the parent folder can be found and created before the file is opened. A path
                    // whose directory part is null, such as a root, makes CreateDirectory throw.
                    CreateDirectory(GetDirectoryName(Path.GetFullPath(outputPath)));
                    // FileMode.Create replaces any existing file, so an older, longer ciphertext
                    // leaves no trailing bytes.
                    using (System.IO.FileStream fileStream = new System.IO.FileStream(outputPath, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite))
                    {
                        fileStream.Write(encBytes, 0, encBytes.Length);
                        fileStream.Close();
                    }
                }
            }
        
        static object cachedAdapterMessage;
        static bool adapterMessageLoaded = false;

            /// <summary>
            /// Decrypts a file written by EncryptResourceToFile: the fallback pair is used, then
            /// the plain bytes are decoded as UTF-8.
            /// </summary>
            public string DecryptFileToText(string path)
            {
                using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    byte[] buffer = new byte[fileStream.Length];
                    fileStream.Read(buffer, 0, buffer.Length);
                    using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                    {
                        memoryStream.Write(buffer, 0, buffer.Length);
                        byte[] plainBytes = DecryptStreamWithSettings(memoryStream, true);
                        fileStream.Close();
                        // Encoding.UTF8 replaces invalid byte sequences with U+FFFD instead of
                        // throwing, so bytes that decrypt without a padding error still yield a
                        // string.
                        return (string)GetString(GetTextEncoding(), plainBytes, 0, plainBytes.Length);
                    }
                }
            }

        
        static object cachedHostName;
        static bool cachedText4Ready = false;

            /// <summary>
            /// Reads the whole file and passes the raw bytes with the caller's key to DecryptBytes;
            /// no built-in key or IV is chosen here.
            /// </summary>
            public byte[] DecryptFileWithKey(string path, byte[] key)
            {
                using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    byte[] encBuffer = new byte[fileStream.Length];
                    fileStream.Read(encBuffer, 0, encBuffer.Length);
                    fileStream.Close();
                    return DecryptBytes(encBuffer, key);
                }
            }


        
        static object cachedDriveSerial;
        static bool cachedText5Ready = false;

            /// <summary>
            /// Encrypts the whole content of input with the primary pair, or the fallback pair when
            /// useFallback is true. With PKCS7 padding, 20 input bytes give 32 output bytes, and an
            /// exact 16 bytes gives 32 because a full padding block is added.
            /// </summary>
            public byte[] EncryptStream(System.IO.MemoryStream input, bool useFallback)
            {
                int stage = 0;
                try
                {
                    string keyText = (String)primaryHex, ivText = (String)keyHex;
                    if (useFallback) { keyText = (String)fallbackHex; ivText = (String)ivHex; }
                    byte[] keyBytes = new byte[GetLength(keyText)];
                    // Each character is cast to one byte, so the key length in bytes equals the
                    // string length. For example, 'A' becomes 0x41; in the default unchecked
                    // context a character above 255 keeps only its low byte.
                    for (int i = 0; i < GetLength(keyText); i++) keyBytes[i] = ToByte(GetChar(keyText, i));
                    byte[] ivBytes = new byte[GetLength(ivText)];
                    for (int j = 0; j < GetLength(ivText); j++) ivBytes[j] = ToByte(GetChar(ivText, j));
                    System.Security.Cryptography.SymmetricAlgorithm algorithm = (System.Security.Cryptography.SymmetricAlgorithm)CreateAlgorithm();
                    SetMode(algorithm, System.Security.Cryptography.CipherMode.CBC);
                    System.Security.Cryptography.ICryptoTransform transform = (System.Security.Cryptography.ICryptoTransform)CreateEncryptor(algorithm, keyBytes, ivBytes);
                    System.IO.MemoryStream outputStream = new System.IO.MemoryStream();
                    System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(outputStream, transform, System.Security.Cryptography.CryptoStreamMode.Write);
                    // ToArray copies the stream's whole content regardless of its position, so
                    // callers need not rewind after writing.
                    byte[] inputBytes = (byte[])ToArray(input);
                    cryptoStream.Write(inputBytes, 0, inputBytes.Length);
                    // The final padded block is only written on FlushFinalBlock. Reading
                    // outputStream before this would miss the last block.
                    FlushFinalBlock(cryptoStream);
                    byte[] encBytes = (byte[])ToArray(outputStream);
                    outputStream.Close();
                    cryptoStream.Close();
                    return encBytes;
                }
                catch (Exception ex)
                {
                    try
                    {
                        // Logs the stage number and the exception text through Trace. The inner
                        // catch keeps a logging failure from replacing the original exception, and
                        // the bare throw that follows rethrows it with its stack trace intact.
                        LogMessage(BuildMessage(StringTable.Strings.Get(1128), stage.ToString(), StringTable.Strings.Get(848), ex.ToString()));
                    }
                    catch
                    {
                    }
                    throw;
                }
            }

            /// <summary>
            /// Same CBC encryption as EncryptBytes, but the caller supplies both the key and the
            /// IV. Their lengths must suit the algorithm or CreateEncryptor throws, which is logged
            /// and rethrown.
            /// </summary>
            public byte[] EncryptBytesWithKey(byte[] data, byte[] iv, byte[] key)
            {
                int stage = 0;
                try
                {
                    System.Security.Cryptography.SymmetricAlgorithm algorithm = (System.Security.Cryptography.SymmetricAlgorithm)CreateAlgorithm();
                    SetMode(algorithm, System.Security.Cryptography.CipherMode.CBC);
                    System.Security.Cryptography.ICryptoTransform transform = (System.Security.Cryptography.ICryptoTransform)CreateEncryptor(algorithm, key, iv);
                    System.IO.MemoryStream outputStream = new System.IO.MemoryStream();
                    System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(outputStream, transform, System.Security.Cryptography.CryptoStreamMode.Write);
                    cryptoStream.Write(data, 0, data.Length);
                    FlushFinalBlock(cryptoStream);
                    byte[] encBytes = (byte[])ToArray(outputStream);
                    outputStream.Close();
                    cryptoStream.Close();
                    return encBytes;
                }
                catch (Exception ex)
                {
                    try
                    {
                        LogMessage(BuildMessage(StringTable.Strings.Get(1128), stage.ToString(), StringTable.Strings.Get(848), ex.ToString()));
                    }
                    catch
                    {
                    }
                    throw;
                }
            }

            /// <summary>
            /// Byte-array version of EncryptStream: it uses the same key selection and padding, so
            /// its output decrypts with DecryptStreamWithSettings given the same flag.
            /// </summary>
            public byte[] EncryptBytes(byte[] data, bool useFallback)
            {
                int stage = 0;
                try
                {
                    string keyText = (String)primaryHex, ivText = (String)keyHex;
                    if (useFallback) { keyText = (String)fallbackHex; ivText = (String)ivHex; }
                    byte[] keyBytes = new byte[GetLength(keyText)];
                    for (int i = 0; i < GetLength(keyText); i++) keyBytes[i] = ToByte(GetChar(keyText, i));
                    byte[] ivBytes = new byte[GetLength(ivText)];
                    for (int j = 0; j < GetLength(ivText); j++) ivBytes[j] = ToByte(GetChar(ivText, j));
                    System.Security.Cryptography.SymmetricAlgorithm algorithm = (System.Security.Cryptography.SymmetricAlgorithm)CreateAlgorithm();
                    SetMode(algorithm, System.Security.Cryptography.CipherMode.CBC);
                    System.Security.Cryptography.ICryptoTransform transform = (System.Security.Cryptography.ICryptoTransform)CreateEncryptor(algorithm, keyBytes, ivBytes);
                    System.IO.MemoryStream outputStream = new System.IO.MemoryStream();
                    System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(outputStream, transform, System.Security.Cryptography.CryptoStreamMode.Write);
                    cryptoStream.Write(data, 0, data.Length);
                    FlushFinalBlock(cryptoStream);
                    byte[] encBytes = (byte[])ToArray(outputStream);
                    outputStream.Close();
                    cryptoStream.Close();
                    return encBytes;
                }
                catch (Exception ex)
                {
                    try
                    {
                        LogMessage(BuildMessage(StringTable.Strings.Get(1128), stage.ToString(), StringTable.Strings.Get(848), ex.ToString()));
                    }
                    catch
                    {
                    }
                    throw;
                }
            }

            /// <summary>
            /// Decrypts with a caller key but a built-in IV: the IV from the primary pair, or from
            /// the fallback pair when useFallback is true. A wrong key usually shows up as a
            /// padding CryptographicException during FlushFinalBlock.
            /// </summary>
            public byte[] DecryptStreamWithKey(System.IO.MemoryStream input, byte[] key, bool useFallback)
            {
                int stage = 0;
                try
                {
                    string ivText = (String)keyHex;
                    if (useFallback) ivText = (String)ivHex;
                    byte[] ivBytes = new byte[GetLength(ivText)];
                    for (int j = 0; j < GetLength(ivText); j++) ivBytes[j] = ToByte(GetChar(ivText, j));
                    System.Security.Cryptography.SymmetricAlgorithm algorithm = (System.Security.Cryptography.SymmetricAlgorithm)CreateAlgorithm();
                    SetMode(algorithm, System.Security.Cryptography.CipherMode.CBC);
                    System.Security.Cryptography.ICryptoTransform transform = (System.Security.Cryptography.ICryptoTransform)CreateDecryptor(algorithm, key, ivBytes);
                    System.IO.MemoryStream outputStream = new System.IO.MemoryStream();
                    System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(outputStream, transform, System.Security.Cryptography.CryptoStreamMode.Write);
                    byte[] inputBytes = (byte[])ToArray(input);
                    cryptoStream.Write(inputBytes, 0, inputBytes.Length);
                    FlushFinalBlock(cryptoStream);
                    byte[] plainBytes = (byte[])ToArray(outputStream);
                    outputStream.Close();
                    cryptoStream.Close();
                    return plainBytes;
                }
                catch (Exception ex)
                {
                    try
                    {
                        LogMessage(BuildMessage(StringTable.Strings.Get(1128), stage.ToString(), StringTable.Strings.Get(848), ex.ToString()));
                    }
                    catch
                    {
                    }
                    throw;
                }
            }

        
        static object cachedBoardSerial;
        static bool boardSerialLoaded = false;

            /// <summary>
            /// Reads the whole file and decrypts it with the chosen built-in pair. Unlike
            /// DecryptFileToText, it returns raw bytes and lets the caller pick the key pair.
            /// </summary>
            public byte[] DecryptFile(string path, bool useFallback)
            {
                using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    byte[] encBuffer = new byte[fileStream.Length];
                    fileStream.Read(encBuffer, 0, encBuffer.Length);
                    fileStream.Close();
                    using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                    {
                        memoryStream.Write(encBuffer, 0, encBuffer.Length);
                        return DecryptStreamWithSettings(memoryStream, useFallback);
                    }
                }
            }

            /// <summary>
            /// Reverse of EncryptStream and EncryptBytes for the same useFallback value. This
            /// method has no catch, so any exception reaches the caller without being logged.
            /// </summary>
            public byte[] DecryptStreamWithSettings(System.IO.MemoryStream input, bool useFallback)
            {
                string keyText = (String)primaryHex, ivText = (String)keyHex;
                if (useFallback) { keyText = (String)fallbackHex; ivText = (String)ivHex; }
                byte[] keyBytes = new byte[GetLength(keyText)];
                for (int i = 0; i < GetLength(keyText); i++) keyBytes[i] = ToByte(GetChar(keyText, i));
                byte[] ivBytes = new byte[GetLength(ivText)];
                for (int j = 0; j < GetLength(ivText); j++) ivBytes[j] = ToByte(GetChar(ivText, j));
                System.Security.Cryptography.SymmetricAlgorithm algorithm = (System.Security.Cryptography.SymmetricAlgorithm)CreateAlgorithm();
                SetMode(algorithm, System.Security.Cryptography.CipherMode.CBC);
                System.Security.Cryptography.ICryptoTransform transform = (System.Security.Cryptography.ICryptoTransform)CreateDecryptor(algorithm, keyBytes, ivBytes);
                System.IO.MemoryStream outputStream = new System.IO.MemoryStream();
                System.Security.Cryptography.CryptoStream cryptoStream = new System.Security.Cryptography.CryptoStream(outputStream, transform, System.Security.Cryptography.CryptoStreamMode.Write);
                byte[] inputBytes = (byte[])ToArray(input);
                cryptoStream.Write(inputBytes, 0, inputBytes.Length);
                // Decryption output is complete only after the padding is checked and stripped
                // here; corrupted or truncated ciphertext throws at this point.
                FlushFinalBlock(cryptoStream);
                byte[] plainBytes = (byte[])ToArray(outputStream);
                outputStream.Close();
                cryptoStream.Close();
                return plainBytes;
            }

        
            /// <summary>
            /// Field initializers run before the constructor body, so the constructor overwrites
            /// all four of these values with StringTable entries.
            /// </summary>
            object primaryHex = "TYIqwH0RIW+MICFLBkI/vw==";
            object fallbackHex = "ZEu7pojBUgMPVQ7TiZnwFA==";
            object keyHex = "DF2TX8CJwHxQ+fCVBVrjCA==";
            object ivHex = "4DENgL7tSRAZzSn1/1gQMA==";
            static object cachedMacAddress;
            static bool cachedText7Ready = false;
            static object cachedText8;
            static bool cachedText8Ready = false;
            static object cachedPropertyValue;
            static bool cachedPropertyLoaded = false;
            static object cachedSystemValue;
            static bool cachedSystemValueLoaded = false;
            static object cachedArgumentString;
            static bool cachedArgumentStringLoaded = false;
            static object cachedText12;
            static bool cachedText12Ready = false;
            static object cachedText13;
            static bool cachedText13Ready = false;
            static object cachedText14;
            static bool cachedText14Ready = false;

        /// <summary>
        /// Throws InvalidCastException if text is not a string and NullReferenceException if it is
        /// null; every key and IV conversion goes through here.
        /// </summary>
        internal static int GetLength(object text)
        {
            return ((string)text).Length;
        }

        /// <summary>
        /// A narrowing cast with no encoding; only characters up to 255 convert one-to-one.
        /// </summary>
        internal static byte ToByte(char value)
        {
            return (byte)value;
        }

        internal static char GetChar(object text, int index)
        {
            return ((string)text)[index];
        }

        /// <summary>
        /// AES (Rijndael with 128-bit blocks): the 32-character keys give 256-bit keys and the
        /// 16-character IVs one block.
        /// </summary>
        internal static object CreateAlgorithm()
        {
            // A new instance is created per call, so no transform state is shared between calls or
            // threads.
            return new RijndaelManaged();
        }

        internal static void SetMode(object algorithm, CipherMode mode)
        {
            ((SymmetricAlgorithm)algorithm).Mode = mode;
        }

        /// <summary>
        /// Throws CryptographicException when the key or IV length is not one the algorithm
        /// accepts.
        /// </summary>
        internal static object CreateEncryptor(object algorithm, byte[] key, byte[] iv)
        {
            return ((SymmetricAlgorithm)algorithm).CreateEncryptor(key, iv);
        }

        internal static object CreateDecryptor(object algorithm, byte[] key, byte[] iv)
        {
            return ((SymmetricAlgorithm)algorithm).CreateDecryptor(key, iv);
        }

        internal static object ToArray(object stream)
        {
            return ((MemoryStream)stream).ToArray();
        }

        internal static void FlushFinalBlock(object stream)
        {
            ((CryptoStream)stream).FlushFinalBlock();
        }

        internal static object BuildMessage(object first, object second, object third, object fourth)
        {
            // string.Concat treats null arguments as empty strings, so a missing table entry still
            // yields a message.
            return string.Concat(first, second, third, fourth);
        }

        internal static void LogMessage(object message)
        {
            // Output goes to whatever trace listeners the process has configured, and nowhere if
            // there are none.
            System.Diagnostics.Trace.WriteLine(message);
        }

        internal static object GetTextEncoding()
        {
            // Encoding.UTF8.GetBytes emits no byte-order mark, so encrypted text holds only the
            // content bytes.
            return System.Text.Encoding.UTF8;
        }

        internal static object GetTextBytes(object encoding, object text)
        {
            return ((System.Text.Encoding)encoding).GetBytes((string)text);
        }

        internal static object GetString(object encoding, byte[] bytes, int index, int count)
        {
            return ((System.Text.Encoding)encoding).GetString(bytes, index, count);
        }

        internal static void CreateDirectory(object path)
        {
            // Creates any missing parent folders too, and does nothing if the directory already
            // exists.
            Directory.CreateDirectory((string)path);
        }

        internal static object GetDirectoryName(object path)
        {
            return Path.GetDirectoryName((string)path);
        }
    }
}
