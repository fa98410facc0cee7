/*
 * Runs a whole in-memory buffer through a CBC decryptor or encryptor from CreateAlgorithm. Each
 * method turns one of the string fields keyHex, ivHex, primaryHex or fallbackHex into bytes by
 * taking each character's low eight bits. That array serves as the IV, and in CreateCipherStream a
 * second field supplies the key too. The data is written in one call to a CryptoStream over a new
 * MemoryStream, and FlushFinalBlock must run before the output is read so the last padded block is
 * included.
 */
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Linq;
using System.Runtime.CompilerServices;
namespace App.Hardware
{
    internal sealed partial class CipherHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] DecryptStream(MemoryStream input, byte[] key, bool useIv)
        {
            // The IV comes from keyHex unless useIv selects ivHex; the caller's key is passed
            // through unchanged.
            string text = (string)keyHex;
            SymmetricAlgorithm algorithm = default(SymmetricAlgorithm);
            ICryptoTransform transform = default(ICryptoTransform);
            {
                if (useIv) {
                    text = (string)ivHex;
                }
                {
                    byte[] ivBytes = new byte[text.Length];
                    for (int i = 0; i < text.Length; i++) {
                        // The cast keeps only the low byte of each char, so 'A' becomes 0x41 and
                        // the array is as long as the string; that length has to suit the
                        // algorithm's block size or CreateDecryptor throws.
                        ivBytes[i] = (byte)text[i];
                    }
                    algorithm = (SymmetricAlgorithm)CreateAlgorithm();
                    algorithm.Mode = CipherMode.CBC;
                    transform = algorithm.CreateDecryptor(key, ivBytes);
                }
                MemoryStream output = new MemoryStream();
                {
                    CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
                    Byte[] data = input.ToArray();
                    cryptoStream.Write(data, 0, data.Length);
                    // Emits the final block; when decrypting, input whose length or padding does
                    // not fit the algorithm can raise CryptographicException here rather than at
                    // Write.
                    cryptoStream.FlushFinalBlock();
                    // The result is copied out before either stream is closed.
                    byte[] result = output.ToArray();
                    output.Close();
                    cryptoStream.Close();
                    return result;
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] DecryptBytes(byte[] data, byte[] key)
        {
            // Works like DecryptStream with useIv false, but takes the ciphertext as an array
            // instead of copying it out of a stream.
            string text = (string)keyHex;
            byte[] ivBytes = new byte[text.Length];
            {
                for (int i = 0; i < text.Length; i++) {
                    ivBytes[i] = (byte)text[i];
                }
            }
            SymmetricAlgorithm algorithm = (SymmetricAlgorithm)CreateAlgorithm();
            algorithm.Mode = CipherMode.CBC;
            ICryptoTransform transform = algorithm.CreateDecryptor(key, ivBytes);
            MemoryStream output = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
            cryptoStream.Write(data, 0, data.Length);
            cryptoStream.FlushFinalBlock();
            byte[] result = output.ToArray();
            output.Close();
            cryptoStream.Close();
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptStream(MemoryStream input, byte[] key)
        {
            // Takes the IV from keyHex, as DecryptBytes does, and encrypts with the caller's key.
            string text = (string)keyHex;
            byte[] ivBytes = new byte[text.Length];
            {
                for (int i = 0; i < text.Length; i++) {
                    ivBytes[i] = (byte)text[i];
                }
            }
            SymmetricAlgorithm algorithm = (SymmetricAlgorithm)CreateAlgorithm();
            algorithm.Mode = CipherMode.CBC;
            ICryptoTransform transform = algorithm.CreateEncryptor(key, ivBytes);
            MemoryStream output = new MemoryStream();
            CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
            byte[] data = input.ToArray();
            cryptoStream.Write(data, 0, data.Length);
            cryptoStream.FlushFinalBlock();
            byte[] result = output.ToArray();
            output.Close();
            cryptoStream.Close();
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MemoryStream CreateCipherStream(MemoryStream input, bool useFallback)
        {
            // Unlike the other methods, the key also comes from a field. It uses primaryHex with
            // keyHex as IV, or fallbackHex with ivHex when useFallback is true.
            string keyText = (string)primaryHex;
            string ivText = (string)keyHex;
            if (useFallback) {
                keyText = (string)fallbackHex;
                ivText = (string)ivHex;
            }
            // Both key and IV use the same char-to-byte conversion, so the key length equals the
            // string length and must be one the algorithm accepts.
            byte[] keyBytes = new byte[keyText.Length];
            for (int i = 0; i < keyText.Length; i++) {
                keyBytes[i] = (byte)keyText[i];
            }
            byte[] ivBytes = new byte[ivText.Length];
            {
                for (int i = 0; i < ivText.Length; i++) {
                    ivBytes[i] = (byte)ivText[i];
                }
            }
            SymmetricAlgorithm algorithm = (SymmetricAlgorithm)CreateAlgorithm();
            algorithm.Mode = CipherMode.CBC;
            ICryptoTransform transform = algorithm.CreateEncryptor(keyBytes, ivBytes);
            MemoryStream output = new MemoryStream();
            {
                CryptoStream cryptoStream = new CryptoStream(output, transform, CryptoStreamMode.Write);
                byte[] data = input.ToArray();
                cryptoStream.Write(data, 0, data.Length);
                cryptoStream.FlushFinalBlock();
                output.Close();
                cryptoStream.Close();
            }
            // The returned stream has been closed, though its bytes can still be read with
            // ToArray.
            return output;
        }
    }
}
