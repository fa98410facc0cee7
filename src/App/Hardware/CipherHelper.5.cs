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
        internal static object ApplyStreamTransform(object instance, object stream, bool flag) {
            return ((CipherHelper)instance).EncryptStream((MemoryStream)stream, flag);
        }

        internal static object Passthrough(object value) {
            return BytesToHex(value);
        }

        /// <summary>
        /// Untyped entry point; key must be a byte array, or the cast throws.
        /// </summary>
        internal static object ApplyByteTransform(object instance, object stream, object key, bool flag) {
            return ((CipherHelper)instance).DecryptStreamWithKey((MemoryStream)stream, (byte[])key, flag);
        }

        internal static object Forward(object value) {
            return ComputeSha256Text(value);
        }

        /// <summary>
        /// Throws on null or on text that is not valid Base64.
        /// </summary>
        internal static object FromBase64(object value) {
            return Convert.FromBase64String((string)value);
        }

        internal static object ApplyStreamBytes(object instance, object stream, object key, bool flag) {
            return ((CipherHelper)instance).DecryptStream((MemoryStream)stream, (byte[])key, flag);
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
                FHU6J13ghEvyInW2geN();
                dseggg3n53IBBqTAST0(this);
            }

            /// <summary>
            /// Joins the three channels in R, G, B order with one shared format. DecodeColor reads
            /// fixed three-character slices, so each channel must come out exactly three characters
            /// long for the round trip to hold.
            /// </summary>
            public static string EncodeColor(Color color) {
                return (string)a2MaXS3QpPQD3GyrWAB(color.R.ToString(StringTable.Strings.iAGT7PZUW(2058)), color.G.ToString(StringTable.Strings.iAGT7PZUW(2058)), color.B.ToString(StringTable.Strings.iAGT7PZUW(2058)));
            }

            /// <summary>
            /// Slices at offsets 0, 3 and 6 give R, G and B, so the input needs at least nine
            /// characters in the order EncodeColor writes them.
            /// </summary>
            public static Color DecodeColor(object value) {
                return U5HaHa3RDLGrfPpPrQd(ooSA0c3kKYTrUywWd0b(wEug553jMG8gqL232TZ(value, 0, 3)), ooSA0c3kKYTrUywWd0b(wEug553jMG8gqL232TZ(value, 3, 3)), ooSA0c3kKYTrUywWd0b(wEug553jMG8gqL232TZ(value, 6, 3)));
            }

            public static void CopyPayload(object source, object target) {
                lj2rh039LTPZDAreEG8(target, source, 0, 0);
            }

            /// <summary>
            /// Builds the grouped fingerprint from the data selected by the four flags.
            /// </summary>
            internal static string DecodeFullPayload(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                string text = (string)DUxOWN3qw6kkAAoRhxm(includeFirst, includeSecond, includeThird, includeFourth);
                byte[] firstBytes = (byte[])hbwStC3tSi5oCCoyuWu(text);
                // Called between the two byte conversions of the same text, so it must stay in
                // this position.
                z4h3Sf3D7WEepYNF51Q();
                byte[] secondBytes = (byte[])NKsZkf3S5181v87KsKR(text);
                text = "";
                // The second conversion's bytes go first and the first conversion's bytes follow.
                // Swapping the loops changes every fingerprint already issued.
                for (int i = 0; i < secondBytes.Length; i++) {
                    text = (string)DxIags38Z6oMHSceIQE(text, secondBytes[i].ToString(StringTable.Strings.iAGT7PZUW(1422)));
                }
                for (int j = 0; j < firstBytes.Length; j++) {
                    text = (string)DxIags38Z6oMHSceIQE(text, firstBytes[j].ToString(StringTable.Strings.iAGT7PZUW(1422)));
                }
                // Only the first 20 characters are kept. That is exactly five groups of four, so
                // the conversions above must together give at least 20 characters.
                text = (string)wEug553jMG8gqL232TZ(text, 0, 20);
                // Nine slots hold five four-character groups with the separator between them. For
                // example, 20 characters become four separators plus the groups, 24 characters in
                // all.
                string[] parts = new string[9];
                parts[0] = (string)wEug553jMG8gqL232TZ(text, 0, 4);
                parts[1] = StringTable.Strings.iAGT7PZUW(1416);
                parts[2] = (string)wEug553jMG8gqL232TZ(text, 4, 4);
                parts[3] = StringTable.Strings.iAGT7PZUW(1416);
                parts[4] = (string)wEug553jMG8gqL232TZ(text, 8, 4);
                parts[5] = StringTable.Strings.iAGT7PZUW(1416);
                parts[6] = (string)wEug553jMG8gqL232TZ(text, 12, 4);
                parts[7] = StringTable.Strings.iAGT7PZUW(1416);
                parts[8] = (string)wEug553jMG8gqL232TZ(text, 16, 4);
                return (string)VDbJXr3PbZnPNWcorYP(parts);
            }

            /// <summary>
            /// Same layout as DecodeFullPayload, but built on a different source call. Keep the two
            /// in step, or codes from one form stop matching the other.
            /// </summary>
            internal static string DecodeAlternatePayload(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                string text = (string)IXNYRP3XMLDRgsT6LIl(includeFirst, includeSecond, includeThird, includeFourth);
                byte[] firstBytes = (byte[])hbwStC3tSi5oCCoyuWu(text);
                z4h3Sf3D7WEepYNF51Q();
                byte[] secondBytes = (byte[])NKsZkf3S5181v87KsKR(text);
                text = "";
                for (int i = 0; i < secondBytes.Length; i++) {
                    text = (string)DxIags38Z6oMHSceIQE(text, secondBytes[i].ToString(StringTable.Strings.iAGT7PZUW(1422)));
                }
                for (int j = 0; j < firstBytes.Length; j++) {
                    text = (string)DxIags38Z6oMHSceIQE(text, firstBytes[j].ToString(StringTable.Strings.iAGT7PZUW(1422)));
                }
                text = (string)wEug553jMG8gqL232TZ(text, 0, 20);
                string[] parts = new string[9];
                parts[0] = (string)wEug553jMG8gqL232TZ(text, 0, 4);
                parts[1] = StringTable.Strings.iAGT7PZUW(1416);
                parts[2] = (string)wEug553jMG8gqL232TZ(text, 4, 4);
                parts[3] = StringTable.Strings.iAGT7PZUW(1416);
                parts[4] = (string)wEug553jMG8gqL232TZ(text, 8, 4);
                parts[5] = StringTable.Strings.iAGT7PZUW(1416);
                parts[6] = (string)wEug553jMG8gqL232TZ(text, 12, 4);
                parts[7] = StringTable.Strings.iAGT7PZUW(1416);
                parts[8] = (string)wEug553jMG8gqL232TZ(text, 16, 4);
                return (string)VDbJXr3PbZnPNWcorYP(parts);
            }

            /// <summary>
            /// Same layout again, built on a third source call.
            /// </summary>
            internal static string DecodeSegmentedPayload(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                string text = (string)jPJqa13IlSjLa120V2E(includeFirst, includeSecond, includeThird, includeFourth);
                byte[] firstBytes = (byte[])hbwStC3tSi5oCCoyuWu(text);
                z4h3Sf3D7WEepYNF51Q();
                byte[] secondBytes = (byte[])NKsZkf3S5181v87KsKR(text);
                text = "";
                for (int i = 0; i < secondBytes.Length; i++) {
                    text = (string)DxIags38Z6oMHSceIQE(text, secondBytes[i].ToString(StringTable.Strings.iAGT7PZUW(1422)));
                }
                for (int j = 0; j < firstBytes.Length; j++) {
                    text = (string)DxIags38Z6oMHSceIQE(text, firstBytes[j].ToString(StringTable.Strings.iAGT7PZUW(1422)));
                }
                text = (string)wEug553jMG8gqL232TZ(text, 0, 20);
                string[] parts = new string[9];
                parts[0] = (string)wEug553jMG8gqL232TZ(text, 0, 4);
                parts[1] = StringTable.Strings.iAGT7PZUW(1416);
                parts[2] = (string)wEug553jMG8gqL232TZ(text, 4, 4);
                parts[3] = StringTable.Strings.iAGT7PZUW(1416);
                parts[4] = (string)wEug553jMG8gqL232TZ(text, 8, 4);
                parts[5] = StringTable.Strings.iAGT7PZUW(1416);
                parts[6] = (string)wEug553jMG8gqL232TZ(text, 12, 4);
                parts[7] = StringTable.Strings.iAGT7PZUW(1416);
                parts[8] = (string)wEug553jMG8gqL232TZ(text, 16, 4);
                return (string)VDbJXr3PbZnPNWcorYP(parts);
            }

            internal static string DecodeViaPrimary(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                return (string)vSBg8W3dInYBWCjI64S(includeFirst, includeSecond, includeThird, includeFourth);
            }

            internal static string DecodeViaSecondary(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                return (string)FweDHo34YZHPkyQhrPH(includeFirst, includeSecond, includeThird, includeFourth);
            }

            internal static string DecodeViaTertiary(bool includeFirst, bool includeSecond, bool includeThird, bool includeFourth) {
                return (string)X69OmI3mggmbts3vveB(includeFirst, includeSecond, includeThird, includeFourth);
            }

            internal static string LoadLookupText() {
                return StringTable.Strings.iAGT7PZUW(2082);
            }

            /// <summary>
            /// Returns false on null. Otherwise the separators are removed and the first four
            /// four-character segments are checked, each only when its flag is set.
            /// </summary>
            internal static bool ValidatePalette(object value, bool checkFirst, bool checkSecond, bool checkThird, bool checkFourth) {
                if (value == null) {
                    return false;
                }
                string text = (string)Vlm8Oe3zs856jM3ux9i(Btbcxt3x1fDcqR3pot2(YZusm63sA88iMjg2MxC(value), StringTable.Strings.iAGT7PZUW(1416), ""));
                // The segments span offsets 0 to 15, so anything shorter than 16 characters is
                // refused before any slicing.
                if (CxqKyO21AqA4biH0WXb(text) < 16) {
                    return false;
                }
                // Runs before the comparisons and must stay ahead of them, because they read the
                // four stored token fields.
                wcuWr220p0IYKtm038U();
                // Segments one and three fail when this comparison returns true, while segments
                // two and four below fail when the other comparison returns false. Keep each
                // segment paired with its own comparison and token.
                if (checkFirst && mf6D8n2OewIvdhBfxMy(wEug553jMG8gqL232TZ(text, 0, 4), leadingToken)) {
                    return false;
                }
                if (checkSecond && !fciEqX2ilTvjlVO0dJJ(middleToken, wEug553jMG8gqL232TZ(text, 4, 4))) {
                    return false;
                }
                if (checkThird && mf6D8n2OewIvdhBfxMy(wEug553jMG8gqL232TZ(text, 8, 4), innerToken)) {
                    return false;
                }
                if (checkFourth && !fciEqX2ilTvjlVO0dJJ(finalToken, wEug553jMG8gqL232TZ(text, 12, 4))) {
                    return false;
                }
                // When no flag is set, any non-null value of 16 or more characters passes.
                return true;
            }
        }
    }
}
