/*
 * Reads line-based report text made of bracketed headers, separator-split entries and ';' comments
 * into a collection of sections, and turns an unreadable line into an exception that carries its
 * position. GraphSource reads one line, or one joined run of continued lines, per ReadLine call
 * and leaves that line's kind, name, value and comment in fields that the caller reads before the
 * next call. GraphFile.Parse drives that loop after OpenSource has set the reader options, and for
 * each kind starts a section, stores an entry or keeps a comment. GraphFile's static helpers each
 * cast their arguments and make one call. ConfigException gets its line and column from the source
 * that failed.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace App.Hardware
{
	internal sealed partial class CipherHelper
	{
		/// <summary>
		/// An exception for text that cannot be read. When it holds a GraphSource, its Message adds
		/// that source's line and column to the base message.
		/// </summary>
		[Serializable]
		internal sealed class ConfigException : SystemException
		{
			/// <summary>
			/// Kept as object and cast back to GraphSource on each use. It is null unless the
			/// constructor that takes a source was used.
			/// </summary>
			private object source;

			private object detailText = "";

			[MethodImpl(MethodImplOptions.NoInlining)]
			public int Column()
			{
				// Without a source the position is 0, so 0 means the position is unknown.
				if (this.source != null)
				{
					// Read from the source on each call rather than stored at throw time, so it
					// reports where the source is when it is asked.
					return ((CipherHelper.GraphSource)this.source).GetColumn();
				}
				return 0;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public int Line()
			{
				// As with Column, 0 means there is no source. A value from the source counts every
				// physical line read so far, including joined continuation lines.
				if (this.source != null)
				{
					return ((CipherHelper.GraphSource)this.source).GetLineNumber();
				}
				return 0;
			}

			public override string Message
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					if (this.source == null)
					{
						return base.Message;
					}
					// The format string from the string table gets the base message, the line and
					// the column as arguments 0, 1 and 2, formatted with the invariant culture.
					return string.Format(CultureInfo.InvariantCulture, StringTable.Strings.Get(3162), new object[]
					{
						base.Message,
						this.Line(),
						this.Column()
					});
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ConfigException()
			{
				this.detailText = StringTable.Strings.Get(3228);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ConfigException(string message, Exception innerException) : base(message, innerException)
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public ConfigException(string message) : base(message)
			{
				this.detailText = message;
			}

			/// <summary>
			/// Thrown by a GraphSource on a line it cannot read, so Line and Column tell where.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public ConfigException(string message, CipherHelper.GraphSource source) : base(message)
			{
				this.detailText = message;
				this.source = source;
			}

			/// <summary>
			/// The source is not restored here, so a deserialized instance gives 0 from Line and
			/// Column and returns the base message from Message.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private ConfigException(SerializationInfo info, StreamingContext context) : base(info, context)
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				base.GetObjectData(info, context);
				// Without a source, only the base exception data is written.
				if (this.source == null)
				{
					return;
				}
				// The line and column are written as values under two names from the string table.
				// No live source is serialized.
				info.AddValue(StringTable.Strings.Get(3274), ((CipherHelper.GraphSource)this.source).GetLineNumber());
				info.AddValue(StringTable.Strings.Get(3298), ((CipherHelper.GraphSource)this.source).GetColumn());
			}
		}

		internal partial class NodeRecord
		{
			/// <summary>
			/// Holds the row kind the record was built with. Unlike the other fields it can be
			/// changed later through Kind.
			/// </summary>
			private CipherHelper.WriteState kind;

			/// <summary>
			/// Name, value and note are stored as object and cast back to string by their getters,
			/// so only strings or null should be put in them.
			/// </summary>
			private object name;

			private object text;

			private object data;

			public CipherHelper.WriteState Kind
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.kind;
				}
				[MethodImpl(MethodImplOptions.NoInlining)]
				set
				{
					this.kind = value;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public NodeRecord(string name, string value, CipherHelper.WriteState kind, string note)
			{
				this.name = name;
				this.data = value;
				this.kind = kind;
				this.text = note;
			}

			public string Name
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return (string)this.name;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetValue()
			{
				return (string)this.data;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetNote()
			{
				return (string)this.text;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetValue(string value)
			{
				this.data = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetNote(string note)
			{
				this.text = note;
			}
		}

		internal sealed partial class GraphFile
		{
			/// <summary>
			/// The sections and comments collections are added to, not cleared, so calling this
			/// again on the same GraphFile merges the new text into what is already there.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void Parse(CipherHelper.GraphSource source)
			{
				// Holds the section that entries and text lines are added to. It stays null until
				// the first header.
				bool inSection;
				CipherHelper.ReportSection section;
				CipherHelper.WriteState state;
				// Comment skipping is switched off before the first step is pulled.
				GraphFile.SetSkipComments(source, false);
				// Text lines read before the first header go to this.comments. Once any header has
				// been seen, they are appended to the current section instead, and this flag never
				// returns to false.
				inSection = false;
				section = null;
				while (GraphFile.HasMoreLines(source))
				{
					state = GraphFile.ReadLineKind(source);
					switch (state)
					{
					case CipherHelper.WriteState.Section:
						inSection = true;
						// A header whose name FindSection already resolves is first passed to
						// RemoveSection. The new section is added whether or not that happens, so a
						// repeated name never skips the add.
						if (GraphFile.FindSection(this.sections, GraphFile.ReadLineName(source)) != null)
						{
							GraphFile.RemoveSection(this.sections, GraphFile.ReadLineName(source));
						}
						// The name is read from the source again rather than kept from the check
						// above. All three reads happen within the same step, before the next
						// ReadLineKind.
						section = new CipherHelper.ReportSection((string)GraphFile.ReadLineName(source), (string)GraphFile.ReadLineComment(source));
						GraphFile.AddSection(this.sections, section);
						break;
					case CipherHelper.WriteState.Entry:
						// An entry has no place before the first header.
						if (section == null)
						{
							throw new CipherHelper.ConfigException("An entry comes before any section header.", source);
						}
						// If the key already exists, whether SetCell replaces the earlier entry or
						// adds a second one is up to ReportSection.
						GraphFile.UpdateSetting(section, GraphFile.ReadLineName(source), GraphFile.ReadLineValue(source), GraphFile.ReadLineComment(source));
						break;
					case CipherHelper.WriteState.Text:
						if (inSection)
						{
							// A blank line reaches here as Text with a null comment, so null can
							// be passed on as row text.
							GraphFile.AppendSettingText(section, GraphFile.ReadLineComment(source));
						}
						else
						{
							// Before the first header, blank lines reach here as null items and
							// are kept in order with the ';' comments.
							GraphFile.AddComment(this.comments, GraphFile.ReadLineComment(source));
						}
						break;
					}
				}
				// This runs only when the loop ends normally. An exception thrown by any step
				// leaves CloseSource uncalled.
				GraphFile.CloseSource(source);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private CipherHelper.GraphSource OpenSource(TextReader reader, CipherHelper.ReadOptions options)
			{
				// With Standard, or any other value, the source keeps its defaults: '=' splits an
				// entry, ';' may start a comment after a value, and a trailing backslash does not
				// join lines.
				CipherHelper.GraphSource source = new CipherHelper.GraphSource(reader);
				switch (options)
				{
				case CipherHelper.ReadOptions.SectionsOnly:
					GraphFile.SetValueComments(source, false);
					// With continuation on, "a = 1\" followed by "2" is read as the single entry a
					// = 12.
					GraphFile.SetLineContinuation(source, true);
					break;
				case CipherHelper.ReadOptions.ColonSeparated:
					GraphFile.SetValueComments(source, false);
					// The separator set is replaced, not extended, so with this option '=' no
					// longer splits an entry. With value comments off, "host: a;b" gives the value
					// "a;b".
					GraphFile.SetSeparators(source, new char[]
					{
						':'
					});
					break;
				}
				return source;
			}

			/// <summary>
			/// The helpers from here on cast their object arguments to the concrete collection,
			/// record, source or writer type and make one call. A wrong type throws
			/// InvalidCastException.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object GetListEnumerator(object list)
			{
				return ((ArrayList)list).GetEnumerator();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object CurrentItem(object enumerator)
			{
				return ((IEnumerator)enumerator).Current;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InvokeWriteComment(object writer, object text)
			{
				((CipherHelper.GraphWriter)writer).WriteComment((string)text);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool AdvanceEnumerator(object enumerator)
			{
				return ((IEnumerator)enumerator).MoveNext();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void DisposeEnumerator(object disposable)
			{
				((IDisposable)disposable).Dispose();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadSectionAt(object node, int index)
			{
				return ((CipherHelper.GraphNode)node)[index];
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadSectionName(object section)
			{
				return ((CipherHelper.ReportSection)section).Name;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadSectionComment(object section)
			{
				return ((CipherHelper.ReportSection)section).GetComment();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InvokeWriteSection(object writer, object name, object note)
			{
				((CipherHelper.GraphWriter)writer).WriteKeyValue((string)name, (string)note);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadSettingPart(object section, int index)
			{
				return ((CipherHelper.ReportSection)section).GetRow(index);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static CipherHelper.WriteState ReadTokenKind(object record)
			{
				return ((CipherHelper.NodeRecord)record).Kind;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadTokenName(object record)
			{
				return ((CipherHelper.NodeRecord)record).Name;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadTokenText(object record)
			{
				return ((CipherHelper.NodeRecord)record).GetNote();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadTokenValue(object record)
			{
				return ((CipherHelper.NodeRecord)record).GetValue();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InvokeWriteSetting(object writer, object key, object value, object note)
			{
				((CipherHelper.GraphWriter)writer).WriteFieldWithAttribute((string)key, (string)value, (string)note);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int ReadSettingCount(object section)
			{
				return ((CipherHelper.ReportSection)section).GetRowCount();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int ReadListCount(object node)
			{
				return ((CipherHelper.GraphNode)node).Count;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InvokeClose(object writer)
			{
				((CipherHelper.GraphWriter)writer).Close();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void CloseWriter(object writer)
			{
				((TextWriter)writer).Close();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetSkipComments(object source, bool value)
			{
				((CipherHelper.GraphSource)source).SetSkipComments(value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static CipherHelper.WriteState ReadLineKind(object source)
			{
				return ((CipherHelper.GraphSource)source).GetLineKind();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadLineComment(object source)
			{
				return ((CipherHelper.GraphSource)source).GetComment();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int AddComment(object list, object item)
			{
				return ((ArrayList)list).Add(item);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void AppendSettingText(object section, object text)
			{
				((CipherHelper.ReportSection)section).BeginRow((string)text);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadLineName(object source)
			{
				return ((CipherHelper.GraphSource)source).Name;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object FindSection(object node, object name)
			{
				// Returns whatever the GraphNode's string indexer returns for the name. Parse
				// treats a non-null result as an existing section.
				return ((CipherHelper.GraphNode)node)[(string)name];
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void RemoveSection(object node, object name)
			{
				((CipherHelper.GraphNode)node).Remove((string)name);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void AddSection(object node, object section)
			{
				((CipherHelper.GraphNode)node).Add((CipherHelper.ReportSection)section);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadLineValue(object source)
			{
				return ((CipherHelper.GraphSource)source).GetValue();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void UpdateSetting(object section, object name, object body, object text)
			{
				((CipherHelper.ReportSection)section).SetCell((string)name, (string)body, (string)text);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool HasMoreLines(object source)
			{
				// Reads the next line into the source and reports whether one was read, so Parse
				// can use it as its loop condition.
				return ((CipherHelper.GraphSource)source).ReadLine();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void CloseSource(object source)
			{
				((CipherHelper.GraphSource)source).Close();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetValueComments(object source, bool value)
			{
				((CipherHelper.GraphSource)source).SetValueComments(value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetSeparators(object source, object separators)
			{
				((CipherHelper.GraphSource)source).SetSeparators((char[])separators);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetLineContinuation(object source, bool value)
			{
				((CipherHelper.GraphSource)source).SetLineContinuation(value);
			}
		}

		/// <summary>
		/// Chooses how OpenSource sets up a GraphSource before parsing.
		/// </summary>
		internal enum ReadOptions
		{
			Standard,
			SectionsOnly,
			ColonSeparated
		}

		/// <summary>
		/// Section, Entry and Text are the kinds of line a GraphSource reads; Key, Empty and Comment
		/// are the kinds of a section's rows.
		/// </summary>
		internal enum WriteState
		{
			Section,
			Entry,
			Text,
			Key,
			Empty,
			Comment
		}

		/// <summary>
		/// Reads a report file one line at a time for GraphFile: a "[name]" header, a key/value
		/// entry, or text (a ';' comment or a blank line). Headers and entries may end in a ';'
		/// comment.
		/// </summary>
		internal sealed class GraphSource
		{
			/// <summary>
			/// The reader is used only through ReadLine and Close. Close closes it.
			/// </summary>
			private TextReader reader;
			/// <summary>
			/// Counts physical lines read, continuation lines included, so after a joined line it
			/// points at the last physical line of the join.
			/// </summary>
			private int lineNumber;
			/// <summary>
			/// Set only by Fail. It is 1-based and counted within the trimmed, joined line, not the
			/// raw file text.
			/// </summary>
			private int column;
			private CipherHelper.WriteState kind;
			private string name;
			private string value;
			private string comment;
			/// <summary>
			/// When on, ReadLine passes over blank and ';' lines without returning them, though
			/// they still raise the line count.
			/// </summary>
			private bool skipComments;
			private bool valueComments = true;
			private char[] separators = new char[] { '=' };
			private bool lineContinuation;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public GraphSource(TextReader reader)
			{
				this.reader = reader;
			}

			public string Name
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return this.name;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public int GetLineNumber()
			{
				return this.lineNumber;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public int GetColumn()
			{
				return this.column;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public CipherHelper.WriteState GetLineKind()
			{
				return this.kind;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetValue()
			{
				return this.value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public string GetComment()
			{
				return this.comment;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetSkipComments(bool value)
			{
				this.skipComments = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetValueComments(bool value)
			{
				this.valueComments = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetSeparators(char[] value)
			{
				this.separators = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void SetLineContinuation(bool value)
			{
				this.lineContinuation = value;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void Close()
			{
				this.reader.Close();
			}

			/// <summary>
			/// Reads the next line; false at the end of the text. A line that is neither text, a
			/// header nor an entry throws ConfigException.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool ReadLine()
			{
				string line;
				do
				{
					line = this.reader.ReadLine();
					if (line == null)
					{
						return false;
					}
					this.lineNumber++;
					// The backslash check runs before Trim, so a backslash followed by trailing
					// spaces does not continue the line. At end of text the loop stops and the
					// backslash stays in the line.
					while (this.lineContinuation && line.EndsWith("\\"))
					{
						string next = this.reader.ReadLine();
						if (next == null)
						{
							break;
						}
						this.lineNumber++;
						line = line.Substring(0, line.Length - 1) + next;
					}
					line = line.Trim();
				}
				while (this.skipComments && (line.Length == 0 || line[0] == ';'));
				// These fields are cleared on every successful read, so a Text line leaves name
				// and value null rather than keeping the previous line's values.
				this.name = null;
				this.value = null;
				this.comment = null;
				this.column = 0;
				if (line.Length == 0 || line[0] == ';')
				{
					this.kind = CipherHelper.WriteState.Text;
					// ";  note" gives the comment "note". An empty line is Text with a null
					// comment.
					if (line.Length > 0)
					{
						this.comment = line.Substring(1).Trim();
					}
					return true;
				}
				string rest;
				if (line[0] == '[')
				{
					// The first ']' ends the name, so "[a]b]" gives the name "a" and then fails,
					// because "b]" is not a comment.
					int end = line.IndexOf(']');
					if (end < 0)
					{
						// For "[main", which has 5 characters, the column is 6, one past the end
						// of the trimmed line.
						throw this.Fail(line.Length + 1, "A section header lacks its closing ']'.");
					}
					this.kind = CipherHelper.WriteState.Section;
					this.name = line.Substring(1, end - 1).Trim();
					rest = line.Substring(end + 1).Trim();
					if (rest.Length > 0 && rest[0] != ';')
					{
						// end is the 0-based index of ']', so end + 2 is the 1-based column just
						// after it. Any spaces in between were trimmed off rest, so the column can
						// come before the bad character.
						throw this.Fail(end + 2, "Only a comment may follow a section header.");
					}
				}
				else
				{
					int at = line.IndexOfAny(this.separators);
					// -1 means no separator was found and 0 means the separator comes first with
					// no key. Both fail with the column one past the line's end.
					if (at <= 0)
					{
						throw this.Fail(line.Length + 1, "An entry lacks its key or separator.");
					}
					this.kind = CipherHelper.WriteState.Entry;
					this.name = line.Substring(0, at).Trim();
					rest = line.Substring(at + 1);
					// For "key = val ; note", at is 4 and rest is " val ; note". The ';' is at 5,
					// so the value is "val" and rest becomes "; note", which gives the comment
					// "note". With value comments off, a ';' stays part of the value.
					int note = this.valueComments ? rest.IndexOf(';') : -1;
					this.value = (note < 0 ? rest : rest.Substring(0, note)).Trim();
					rest = note < 0 ? "" : rest.Substring(note);
				}
				if (rest.Length > 0)
				{
					// rest here is either empty or starts with ';', so Substring(1) drops just
					// that mark.
					this.comment = rest.Substring(1).Trim();
				}
				return true;
			}

			/// <summary>
			/// Stores the column before building the exception, so the exception's Column reports
			/// it while the source stays at this line.
			/// </summary>
			private CipherHelper.ConfigException Fail(int column, string message)
			{
				this.column = column;
				return new CipherHelper.ConfigException(message, this);
			}
		}
	}
}
