using System;
using System.Drawing;
using System.IO;

namespace App.Hardware {
    internal sealed partial class CipherHelper {
        /// <summary>
        /// Throws unless value is a string holding a number that fits in an Int32.
        /// </summary>
        internal static int ToInt(object value) {
            return Convert.ToInt32((string)value);
        }

        /// <summary>
        /// Untyped entry point; instance must be a CipherHelper and stream a MemoryStream, or the
        /// casts throw.
        /// </summary>
        internal static object InvokeEncryptStream(object instance, object stream, bool useFallback) {
            return ((CipherHelper)instance).EncryptStream((MemoryStream)stream, useFallback);
        }

        internal static object InvokeBytesToHex(object value) {
            return BytesToHex(value);
        }

        /// <summary>
        /// Untyped entry point; key must be a byte array, or the cast throws.
        /// </summary>
        internal static object InvokeDecryptStreamWithKey(object instance, object stream, object key, bool useFallback) {
            return ((CipherHelper)instance).DecryptStreamWithKey((MemoryStream)stream, (byte[])key, useFallback);
        }

        internal static object InvokeComputeSha256Text(object value) {
            return ComputeSha256Text(value);
        }

        /// <summary>
        /// Throws on null or on text that is not valid Base64.
        /// </summary>
        internal static object FromBase64(object value) {
            return Convert.FromBase64String((string)value);
        }

        internal static object InvokeDecryptStream(object instance, object stream, object key, bool useIv) {
            return ((CipherHelper)instance).DecryptStream((MemoryStream)stream, (byte[])key, useIv);
        }

        /// <summary>
        /// string.Concat treats a null argument as empty, so either side may be null.
        /// </summary>
        internal static object ConcatObjects(object first, object second) {
            return string.Concat(first, second);
        }

        /// <summary>
        /// Maps the byte straight to the char with the same code, so only values up to 255 come
        /// out.
        /// </summary>
        internal static char ByteToChar(byte value) {
            return Convert.ToChar(value);
        }

        internal static object ConcatObjects(object first, object second, object third) {
            return string.Concat(first, second, third);
        }

        internal static object JoinParts(object parts) {
            return string.Concat((string[])parts);
        }

        internal static object Substring(object text, int start, int length) {
            return ((string)text).Substring(start, length);
        }

        internal static Color ColorFromRgb(int red, int green, int blue) {
            return Color.FromArgb(red, green, blue);
        }

        /// <summary>
        /// Copies source, from sourceIndex to its end, into target from targetIndex.
        /// </summary>
        internal static void CopyArray(object target, object source, int targetIndex, int sourceIndex) {
            Array.Copy((Array)source, sourceIndex, (Array)target, targetIndex, ((Array)source).Length - sourceIndex);
        }

        internal static object ToText(object value) {
            return value.ToString();
        }

        internal static object Replace(object text, object oldValue, object newValue) {
            return ((string)text).Replace((string)oldValue, (string)newValue);
        }

        internal static object ToUpperInvariant(object text) {
            return ((string)text).ToUpperInvariant();
        }

        internal static bool Differ(object first, object second) {
            return !string.Equals(first, second);
        }

        internal static bool AreEqual(object first, object second) {
            return string.Equals(first, second);
        }

        internal partial class ColorCodec {
            internal static object defaultValue;
            internal static bool hasCachedPalette;
            internal static bool isLoaded;
            internal static bool isDirty;
            internal static bool isInitialized;
            private static object leadingToken;
            private static object innerToken;
            private static object middleToken;
            private static object finalToken;
            private static bool isVerified;

            private ColorCodec() {
                App.Startup.Initializer.Prepare();
            }

            /// <summary>
            /// Joins the three channels in R, G, B order with one shared format. DecodeColor reads
            /// fixed three-character slices, so each channel must come out exactly three characters
            /// long for the round trip to hold.
            /// </summary>
            public static string EncodeColor(Color color) {
                return (string)ConcatObjects(color.R.ToString(StringTable.Strings.Get(2058)), color.G.ToString(StringTable.Strings.Get(2058)), color.B.ToString(StringTable.Strings.Get(2058)));
            }

            /// <summary>
            /// Slices at offsets 0, 3 and 6 give R, G and B, so the input needs at least nine
            /// characters in the order EncodeColor writes them.
            /// </summary>
            public static Color DecodeColor(object value) {
                return ColorFromRgb(ToInt(Substring(value, 0, 3)), ToInt(Substring(value, 3, 3)), ToInt(Substring(value, 6, 3)));
            }

            public static void CopyPayload(object source, object target) {
                CopyArray(target, source, 0, 0);
            }

            /// <summary>
            /// Builds the grouped fingerprint from the data selected by the four flags.
            /// </summary>
            internal static string DecodeFullPayload(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                string text = (string)BuildSystemId(includeFirst, includeSecond, includeThird, includeFourth);
                byte[] firstBytes = (byte[])ComputeSha256Bytes(text);
                // Called between the two byte conversions of the same text, so it must stay in
                // this position.
                App.Startup.Initializer.Prepare();
                byte[] secondBytes = (byte[])ComputeSha256AndClear(text);
                text = "";
                // The second conversion's bytes go first and the first conversion's bytes follow.
                // Swapping the loops changes every fingerprint already issued.
                for (int i = 0; i < secondBytes.Length; i++) {
                    text = (string)ConcatObjects(text, secondBytes[i].ToString(StringTable.Strings.Get(1422)));
                }
                for (int j = 0; j < firstBytes.Length; j++) {
                    text = (string)ConcatObjects(text, firstBytes[j].ToString(StringTable.Strings.Get(1422)));
                }
                // Only the first 20 characters are kept. That is exactly five groups of four, so
                // the conversions above must together give at least 20 characters.
                text = (string)Substring(text, 0, 20);
                // Nine slots hold five four-character groups with the separator between them. For
                // example, 20 characters become four separators plus the groups, 24 characters in
                // all.
                string[] parts = new string[9];
                parts[0] = (string)Substring(text, 0, 4);
                parts[1] = StringTable.Strings.Get(1416);
                parts[2] = (string)Substring(text, 4, 4);
                parts[3] = StringTable.Strings.Get(1416);
                parts[4] = (string)Substring(text, 8, 4);
                parts[5] = StringTable.Strings.Get(1416);
                parts[6] = (string)Substring(text, 12, 4);
                parts[7] = StringTable.Strings.Get(1416);
                parts[8] = (string)Substring(text, 16, 4);
                return (string)JoinParts(parts);
            }

            /// <summary>
            /// Same layout as DecodeFullPayload, but built on a different source call. Keep the two
            /// in step, or codes from one form stop matching the other.
            /// </summary>
            internal static string DecodeAlternatePayload(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                string text = (string)BuildSystemKey(includeFirst, includeSecond, includeThird, includeFourth);
                byte[] firstBytes = (byte[])ComputeSha256Bytes(text);
                App.Startup.Initializer.Prepare();
                byte[] secondBytes = (byte[])ComputeSha256AndClear(text);
                text = "";
                for (int i = 0; i < secondBytes.Length; i++) {
                    text = (string)ConcatObjects(text, secondBytes[i].ToString(StringTable.Strings.Get(1422)));
                }
                for (int j = 0; j < firstBytes.Length; j++) {
                    text = (string)ConcatObjects(text, firstBytes[j].ToString(StringTable.Strings.Get(1422)));
                }
                text = (string)Substring(text, 0, 20);
                string[] parts = new string[9];
                parts[0] = (string)Substring(text, 0, 4);
                parts[1] = StringTable.Strings.Get(1416);
                parts[2] = (string)Substring(text, 4, 4);
                parts[3] = StringTable.Strings.Get(1416);
                parts[4] = (string)Substring(text, 8, 4);
                parts[5] = StringTable.Strings.Get(1416);
                parts[6] = (string)Substring(text, 12, 4);
                parts[7] = StringTable.Strings.Get(1416);
                parts[8] = (string)Substring(text, 16, 4);
                return (string)JoinParts(parts);
            }

            /// <summary>
            /// Same layout again, built on a third source call.
            /// </summary>
            internal static string DecodeSegmentedPayload(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                string text = (string)AssembleKey(includeFirst, includeSecond, includeThird, includeFourth);
                byte[] firstBytes = (byte[])ComputeSha256Bytes(text);
                App.Startup.Initializer.Prepare();
                byte[] secondBytes = (byte[])ComputeSha256AndClear(text);
                text = "";
                for (int i = 0; i < secondBytes.Length; i++) {
                    text = (string)ConcatObjects(text, secondBytes[i].ToString(StringTable.Strings.Get(1422)));
                }
                for (int j = 0; j < firstBytes.Length; j++) {
                    text = (string)ConcatObjects(text, firstBytes[j].ToString(StringTable.Strings.Get(1422)));
                }
                text = (string)Substring(text, 0, 20);
                string[] parts = new string[9];
                parts[0] = (string)Substring(text, 0, 4);
                parts[1] = StringTable.Strings.Get(1416);
                parts[2] = (string)Substring(text, 4, 4);
                parts[3] = StringTable.Strings.Get(1416);
                parts[4] = (string)Substring(text, 8, 4);
                parts[5] = StringTable.Strings.Get(1416);
                parts[6] = (string)Substring(text, 12, 4);
                parts[7] = StringTable.Strings.Get(1416);
                parts[8] = (string)Substring(text, 16, 4);
                return (string)JoinParts(parts);
            }

            internal static string DecodeViaPrimary(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                return (string)BuildSystemId(includeFirst, includeSecond, includeThird, includeFourth);
            }

            internal static string DecodeViaSecondary(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                return (string)BuildSystemKey(includeFirst, includeSecond, includeThird, includeFourth);
            }

            internal static string DecodeViaTertiary(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                return (string)AssembleKey(includeFirst, includeSecond, includeThird, includeFourth);
            }

            internal static string LoadLookupText() {
                return StringTable.Strings.Get(2082);
            }

            /// <summary>
            /// Fills the four tokens once, from the SHA-256 of the hidden lookup text and the
            /// machine's full fingerprint, in the order ValidatePalette reads them.
            /// </summary>
            internal static void LoadTokens() {
                if (isVerified) {
                    return;
                }
                isVerified = true;
                string hex = ComputeSha256Hex(ConcatObjects(LoadLookupText(), DecodeFullPayload(true, true, true, true)));
                leadingToken = Substring(hex, 0, 4);
                middleToken = Substring(hex, 4, 4);
                innerToken = Substring(hex, 8, 4);
                finalToken = Substring(hex, 12, 4);
            }

            /// <summary>
            /// Returns false on null. Otherwise the separators are removed and the first four
            /// four-character segments are checked, each only when its flag is set.
            /// </summary>
            internal static bool ValidatePalette(object value, bool checkFirst, bool checkSecond, bool checkThird, bool checkFourth) {
                if (value == null) {
                    return false;
                }
                string text = (string)ToUpperInvariant(Replace(ToText(value), StringTable.Strings.Get(1416), ""));
                // The segments span offsets 0 to 15, so anything shorter than 16 characters is
                // refused before any slicing.
                if (GetLength(text) < 16) {
                    return false;
                }
                // Runs before the comparisons and must stay ahead of them, because they read the
                // four stored token fields.
                LoadTokens();
                // Segments one and three fail when this comparison returns true, while segments
                // two and four below fail when the other comparison returns false. Keep each
                // segment paired with its own comparison and token.
                if (checkFirst && Differ(Substring(text, 0, 4), leadingToken)) {
                    return false;
                }
                if (checkSecond && !AreEqual(middleToken, Substring(text, 4, 4))) {
                    return false;
                }
                if (checkThird && Differ(Substring(text, 8, 4), innerToken)) {
                    return false;
                }
                if (checkFourth && !AreEqual(finalToken, Substring(text, 12, 4))) {
                    return false;
                }
                // When no flag is set, any non-null value of 16 or more characters passes.
                return true;
            }
        }
    }
}
