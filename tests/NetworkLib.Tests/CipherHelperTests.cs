using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using App.Hardware;
using Xunit;

namespace NetworkLib.Tests
{
    public class CipherHelperTests
    {
        /// <summary>
        /// GetRow gives an object; every row these tests read is a NodeRecord.
        /// </summary>
        private static CipherHelper.NodeRecord Row(CipherHelper.ReportSection section, int index)
        {
            return (CipherHelper.NodeRecord)section.GetRow(index);
        }

        [Fact]
        public void ReportFileReadsSectionsRowsAndNotes()
        {
            // "=" splits name from value and ";" starts the note; all three come back trimmed.
            CipherHelper.GraphFile file = new CipherHelper.GraphFile(new StringReader("[a]\nk = v ; note\n"));
            CipherHelper.NodeRecord row = Row(file.Sections["a"], 0);
            Assert.Equal("k", row.Name);
            Assert.Equal("v", row.GetValue());
            Assert.Equal("note", row.GetNote());
            Assert.Equal(CipherHelper.WriteState.Key, row.Kind);
        }

        [Fact]
        public void RepeatedSectionReplacesTheEarlierOne()
        {
            // The second [a] drops the first one and its row k = 1, so b moves to index 0.
            CipherHelper.GraphFile file = new CipherHelper.GraphFile(new StringReader("[a]\nk = 1\n[b]\n[a]\nj = 2\n"));
            Assert.Equal(2, file.Sections.Count);
            Assert.Equal("b", file.Sections[0].Name);
            CipherHelper.ReportSection a = file.Sections["a"];
            Assert.Equal(1, a.GetRowCount());
            Assert.Equal("2", Row(a, 0).GetValue());
        }

        [Fact]
        public void CommentLinesGoToTheFileOrTheirSection()
        {
            // "; head" comes before any section and stays with the file; a comment on the header
            // line is the section's comment; a comment line inside a section becomes a row of its
            // own, so k is row 1.
            CipherHelper.GraphFile file = new CipherHelper.GraphFile(new StringReader("; head\n[a] ; about a\n; inside\nk = v\n"));
            CipherHelper.ReportSection a = file.Sections["a"];
            Assert.Equal("about a", a.GetComment());
            Assert.Equal(CipherHelper.WriteState.Comment, Row(a, 0).Kind);
            Assert.Equal("inside", Row(a, 0).GetNote());
            Assert.Equal("k", Row(a, 1).Name);
        }

        [Fact]
        public void ReadOptionsChangeSeparatorsNotesAndContinuation()
        {
            // With ColonSeparated, ";" does not start a note and stays part of the value.
            CipherHelper.GraphFile colon = new CipherHelper.GraphFile(new StringReader("[a]\nk: v ; kept\n"), CipherHelper.ReadOptions.ColonSeparated);
            Assert.Equal("v ; kept", Row(colon.Sections["a"], 0).GetValue());

            // With SectionsOnly, a trailing backslash joins the next line: "one " and "two" give
            // "one two".
            CipherHelper.GraphFile sectionsOnly = new CipherHelper.GraphFile(new StringReader("[a]\nk = one \\\ntwo\n"), CipherHelper.ReadOptions.SectionsOnly);
            Assert.Equal("one two", Row(sectionsOnly.Sections["a"], 0).GetValue());
        }

        [Fact]
        public void UnreadableLineReportsItsLineNumber()
        {
            CipherHelper.ConfigException noSeparator = Assert.Throws<CipherHelper.ConfigException>(
                () => new CipherHelper.GraphFile(new StringReader("[a]\nk = v\nno separator\n")));
            // Lines count from 1, and comment lines count too.
            Assert.Equal(3, noSeparator.Line());

            CipherHelper.ConfigException openHeader = Assert.Throws<CipherHelper.ConfigException>(
                () => new CipherHelper.GraphFile(new StringReader("; c\n[a\n")));
            Assert.Equal(2, openHeader.Line());

            CipherHelper.ConfigException entryFirst = Assert.Throws<CipherHelper.ConfigException>(
                () => new CipherHelper.GraphFile(new StringReader("; c\nk = v\n[a]\n")));
            // An entry before any section header is refused at its own line.
            Assert.Equal(2, entryFirst.Line());
        }

        [Fact]
        public void SectionRowsKeepTheirOrderAndUpdateInPlace()
        {
            CipherHelper.ReportSection section = new CipherHelper.ReportSection("s", "about s");
            section.SetCell("a", "1", "first");
            section.SetCell("b", "2");
            // Setting an existing name updates that row in place, so "a" stays row 0; a missing
            // name in RemoveRow is ignored.
            section.SetCell("a", "3", "again");
            section.RemoveRow("missing");
            Assert.Equal(2, section.GetRowCount());
            Assert.Equal("a", Row(section, 0).Name);
            Assert.Equal("3", Row(section, 0).GetValue());
            Assert.Equal("again", Row(section, 0).GetNote());
            Assert.True(section.Contains("b"));
            section.SetCell("a", "4");
            // A SetCell without a note clears the earlier note to null.
            Assert.Null(Row(section, 0).GetNote());

            section.RemoveRow("a");
            Assert.False(section.Contains("a"));
            Assert.Equal("b", Row(section, 0).Name);
        }

        [Fact]
        public void HashesAndEncryptionMatchTheStandardAlgorithms()
        {
            // Uppercase hex of the SHA-256 digest; ComputeSha256Text gives the same 32 bytes in
            // Base64.
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", CipherHelper.ComputeSha256Hex("abc"));
            Assert.Equal("ungWv48Bz+pBQUDeXa4iI7ADYaOWF3qctBD/YfIAFa0=", CipherHelper.ComputeSha256Text("abc"));

            // A 32-byte key and a 16-byte IV; note the argument order data, iv, key.
            byte[] key = Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef");
            byte[] iv = Encoding.ASCII.GetBytes("fedcba9876543210");
            byte[] data = Encoding.UTF8.GetBytes("frame 0x1A3");
            byte[] expected;
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                // The 11 bytes of data pad to one 16-byte block under PKCS7.
                expected = aes.CreateEncryptor(key, iv).TransformFinalBlock(data, 0, data.Length);
            }
            Assert.Equal(expected, new CipherHelper().EncryptBytesWithKey(data, iv, key));
        }

        [Fact]
        public void DecryptionGivesThePlainTextBackAndFailuresThrow()
        {
            byte[] key = Encoding.ASCII.GetBytes("0123456789abcdef0123456789abcdef");
            byte[] data = Encoding.UTF8.GetBytes("frame 0x1A3");
            CipherHelper helper = new CipherHelper();
            // The key and IV texts come from the hidden string table; this test brings its own.
            BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
            // GetField gives null for a wrong name, and SetValue on it throws
            // NullReferenceException, so these names must match the private fields.
            typeof(CipherHelper).GetField("primaryHex", own).SetValue(helper, "0123456789abcdef0123456789abcdef");
            typeof(CipherHelper).GetField("keyHex", own).SetValue(helper, "fedcba9876543210");
            byte[] encrypted = helper.EncryptBytesWithKey(data, Encoding.ASCII.GetBytes("fedcba9876543210"), key);
            Assert.Equal(data, helper.DecryptStream(new MemoryStream(encrypted), key, false));
            Assert.Equal(data, helper.DecryptStreamWithKey(new MemoryStream(encrypted), key, false));

            // Five bytes are not a whole AES block and five bytes are not a valid IV; ThrowsAny
            // also accepts types derived from CryptographicException.
            Assert.ThrowsAny<CryptographicException>(() => helper.DecryptStream(new MemoryStream(new byte[5]), key, false));
            Assert.ThrowsAny<CryptographicException>(() => helper.DecryptStreamWithSettings(new MemoryStream(new byte[5]), false));
            Assert.ThrowsAny<CryptographicException>(() => helper.EncryptBytesWithKey(data, new byte[5], key));
        }

        [Fact]
        public void GuardsRejectBadInputAndKeepState()
        {
            StringWriter output = new StringWriter();
            CipherHelper.GraphWriter writer = new CipherHelper.GraphWriter(output);
            writer.SetIndent(2);
            Assert.Throws<ArgumentException>(() => writer.SetIndent(-1));
            // The rejected -1 leaves the earlier indent of 2.
            Assert.Equal(2, writer.GetIndent());
            writer.WriteFieldWithAttribute("k", "v", null);
            // Two spaces of indent, no spaces around "=", and no line end.
            Assert.Equal("  k=v", output.ToString());

            // A null palette gives false rather than an exception.
            Assert.False(CipherHelper.ColorCodec.ValidatePalette(null, true, true, true, true));
        }
    }
}
