namespace App.Hardware
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Runtime.CompilerServices;

    internal sealed partial class CipherHelper
    {
        internal sealed partial class ByteCodec
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static string GetHashString(object text)
            {
                string result = "";
                // ASCII encoding is fixed here, so characters outside that range become the same
                // substitute byte before hashing.
                byte[] hash = GetHash(text, Encoding.ASCII);

                // Each byte is formatted on its own with the same format string, so the result
                // length is a fixed multiple of the hash length.
                for (int i = 0; i < hash.Length; i++)
                {
                    result = result + hash[i].ToString(StringTable.Strings.Get(1422));
                }

                return result;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public static byte[] GetHash(object text, object encoding)
            {
                byte[] bytes = ((Encoding)encoding).GetBytes((string)text);

                return ComputeHash(bytes);
            }
        }

        internal sealed class ConfigParser
        {
            Hashtable parameters;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public ConfigParser(string[] args)
            {
                parameters = new Hashtable();

                Regex splitter = new Regex(StringTable.Strings.Get(3072), RegexOptions.Compiled);
                Regex remover = new Regex(StringTable.Strings.Get(3104), RegexOptions.Compiled);

                string parameter = null;
                string[] parts;

                foreach (string arg in args)
                {
                    // Split with a limit of 3 gives one part for a bare value, two for a name
                    // alone and three for a name with an inline value; any other count is ignored.
                    parts = splitter.Split(arg, 3);

                    // A name waits in the parameter field until a following bare argument supplies
                    // its value or another name replaces it.
                    switch (parts.Length)
                    {
                        case 1:
                            if (parameter != null)
                            {
                                // Only the first value for a name is kept; later duplicates are
                                // skipped rather than overwriting it or throwing from
                                // Hashtable.Add.
                                if (!parameters.Contains(parameter))
                                {
                                    parts[0] = remover.Replace(parts[0], StringTable.Strings.Get(3142));
                                    parameters.Add(parameter, parts[0]);
                                }

                                // A bare value is consumed by at most one name, and a bare value
                                // with no pending name is dropped.
                                parameter = null;
                            }

                            break;

                        case 2:
                            // A new name arriving while one is still pending means the earlier
                            // name had no value, so it is stored with the flag value from the
                            // string table.
                            if (parameter != null && !parameters.Contains(parameter))
                            {
                                parameters.Add(parameter, StringTable.Strings.Get(3150));
                            }

                            parameter = parts[1];

                            break;

                        case 3:
                            if (parameter != null && !parameters.Contains(parameter))
                            {
                                parameters.Add(parameter, StringTable.Strings.Get(3150));
                            }

                            parameter = parts[1];

                            // The inline value is applied only if this name was not already
                            // stored, so the earliest occurrence wins.
                            if (!parameters.Contains(parameter))
                            {
                                parts[2] = remover.Replace(parts[2], StringTable.Strings.Get(3142));
                                parameters.Add(parameter, parts[2]);
                            }

                            // Clearing the pending name stops the next bare argument from being
                            // taken as this name's value.
                            parameter = null;

                            break;
                    }
                }

                // A name left pending at the end of the arguments still gets the flag value, so it
                // is present in the table.
                if (parameter != null && !parameters.Contains(parameter))
                {
                    parameters.Add(parameter, StringTable.Strings.Get(3150));
                }
            }

            public string this[string key]
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return (string)parameters[key]; }
            }
        }

        internal sealed partial class GraphFile
        {
            object sections;

            object comments;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public GraphFile(TextReader reader) : this(reader, default(ReadOptions))
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public GraphFile(TextReader reader, ReadOptions options)
            {
                sections = new GraphNode();
                comments = new ArrayList();

                Parse(OpenSource(reader, options));
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public GraphFile(GraphSource source)
            {
                sections = new GraphNode();
                comments = new ArrayList();

                Parse(source);
            }

            /// <summary>
            /// Starts an empty document with no sections or comments, ready to be filled and saved.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public GraphFile()
            {
                sections = new GraphNode();
                comments = new ArrayList();
            }

            public GraphNode Sections
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return (GraphNode)sections; }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Save(TextWriter writer)
            {
                GraphWriter output = new GraphWriter(writer);
                NodeRecord item = null;
                ReportSection section = null;

                // File comments are written first, ahead of every section.
                IEnumerator enumerator = (IEnumerator)GetListEnumerator(comments);

                try
                {
                    while (AdvanceEnumerator(enumerator))
                    {
                        string comment = (string)CurrentItem(enumerator);

                        InvokeWriteComment(output, comment);
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;

                    if (disposable != null)
                    {
                        DisposeEnumerator(disposable);
                    }
                }

                for (int i = 0; i < ReadListCount(sections); i++)
                {
                    section = (ReportSection)ReadSectionAt(sections, i);

                    InvokeWriteSection(output, ReadSectionName(section), ReadSectionComment(section));

                    for (int j = 0; j < ReadSettingCount(section); j++)
                    {
                        item = (NodeRecord)ReadSettingPart(section, j);

                        // Only Key and Empty entries are written; entries in any other state are
                        // left out of the output.
                        switch (ReadTokenKind(item))
                        {
                            case WriteState.Key:
                                InvokeWriteSetting(output, ReadTokenName(item), ReadTokenValue(item), ReadTokenText(item));
                                break;

                            case WriteState.Empty:
                                InvokeWriteComment(output, ReadTokenText(item));
                                break;
                        }
                    }
                }

                InvokeClose(output);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Save(string path)
            {
                // The writer is closed even when Save throws, so the file is not left open.
                StreamWriter writer = new StreamWriter(path);

                try
                {
                    Save(writer);
                }
                finally
                {
                    CloseWriter(writer);
                }
            }
        }
    }
}
