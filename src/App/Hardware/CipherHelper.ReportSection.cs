/*
 * Keeps a report in memory as named sections and writes report text line by line to a TextWriter.
 * Each ReportSection holds its rows as NodeRecord entries in a DualStoreDictionary under their row
 * keys, so rows keep the order they were added in and can be read by key or by position. GraphNode
 * gathers sections under their Name in the same kind of store. GraphWriter puts the current indent
 * in front of each line and ends it with a set line ending. After Close or Dispose its public
 * write methods throw ObjectDisposedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Net.Sockets;
using System.Windows.Forms;
using System.IO;
using System.Management;
using System.Security.Cryptography;
using SmartCore;
namespace App.Hardware
{
	internal sealed partial class CipherHelper
	{
		internal sealed partial class ReportSection
		{
			/// <summary>
			/// The key that GraphNode.Add stores this section under.
			/// </summary>
			private string name;

			/// <summary>
			/// Declared as object but always a DualStoreDictionary, and each static helper below
			/// casts it back. Values are NodeRecord instances keyed by row key.
			/// </summary>
			private object rows = new DualStoreDictionary();

			/// <summary>
			/// The comment given to the constructor, returned by GetComment; null when the
			/// one-argument constructor was used.
			/// </summary>
			private string title;

			/// <summary>
			/// Suffix for the keys BeginRow makes. It starts at 0 and only grows, so removing a row
			/// never frees its number for reuse.
			/// </summary>
			private int rowIndex;

			public ReportSection(string name) : this(name, null)
			{
			}

			public ReportSection(string name, string comment)
			{
				this.name = name;
				title = comment;
			}

			public string Name
			{
				get { return name; }
			}

			public bool Contains(string key)
			{
				return ((DualStoreDictionary)rows).Contains(key);
			}

			public string GetComment()
			{
				return title;
			}

			public int GetRowCount()
			{
				return GetCount(rows);
			}

			public object GetRow(int index)
			{
				return GetAt(rows, index);
			}

			/// <summary>
			/// An existing key is updated in place, so the row keeps its first position and its
			/// note is overwritten. A new key gets a Key-kind record added at the end.
			/// </summary>
			public void SetCell(string key, string value, string note)
			{
				NodeRecord record = null;
				if (Contains(key))
				{
					record = (NodeRecord)GetItem(rows, key);
					SetValue(record, value);
					SetNote(record, note);
				}
				else
				{
					record = new NodeRecord(key, value, WriteState.Key, note);
					AddEntry(rows, key, record);
				}
			}

			/// <summary>
			/// Same as the three-argument overload with a null note, so updating an existing row
			/// clears its note.
			/// </summary>
			public void SetCell(string key, string value)
			{
				NodeRecord record = null;
				if (Contains(key))
				{
					record = (NodeRecord)GetItem(rows, key);
					SetValue(record, value);
					SetNote(record, null);
				}
				else
				{
					record = new NodeRecord(key, value, WriteState.Key, null);
					AddEntry(rows, key, record);
				}
			}

			public void BeginRow(string text)
			{
				// The key is a fixed prefix followed by the counter, so the third call uses the
				// prefix plus "2". A key already set under that exact text through SetCell makes
				// OrderedDictionary.Add throw ArgumentException.
				string key = (string)JoinKeys(StringTable.Strings.Get(3578), rowIndex);
				// A Comment-kind record has no value; its text is stored as the note.
				NodeRecord record = new NodeRecord(key, null, WriteState.Comment, text);
				AddEntry(rows, key, record);
				rowIndex++;
			}

			public void BeginUnnamedRow()
			{
				BeginRow(null);
			}

			/// <summary>
			/// A key that is not present is ignored, not reported.
			/// </summary>
			public void RemoveRow(string key)
			{
				if (Contains(key))
				{
					RemoveEntry(rows, key);
				}
			}

			/// <summary>
			/// These helpers take object and cast it, so passing the wrong type throws
			/// InvalidCastException.
			/// </summary>
			internal static int GetCount(object list)
			{
				return ((DualStoreDictionary)list).Count;
			}

			internal static object GetItem(object list, object key)
			{
				// OrderedDictionary returns null for a missing key, so a missing row gives null
				// here.
				return ((DualStoreDictionary)list)[key];
			}

			internal static object GetValue(object record)
			{
				return ((NodeRecord)record).GetValue();
			}

			internal static object GetAt(object list, int index)
			{
				// Reads by insertion position; an index outside 0..Count-1 throws
				// ArgumentOutOfRangeException.
				return ((DualStoreDictionary)list).GetByIndex(index);
			}

			internal static WriteState GetKind(object record)
			{
				return ((NodeRecord)record).Kind;
			}

			internal static object GetName(object record)
			{
				return ((NodeRecord)record).Name;
			}

			internal static int AddListItem(object list, object item)
			{
				return ((ArrayList)list).Add(item);
			}

			internal static int GetListCount(object list)
			{
				return ((ArrayList)list).Count;
			}

			internal static void CopyListTo(object list, object array, int index)
			{
				((ArrayList)list).CopyTo((Array)array, index);
			}

			internal static void SetValue(object record, object value)
			{
				((NodeRecord)record).SetValue((string)value);
			}

			internal static void SetNote(object record, object note)
			{
				((NodeRecord)record).SetNote((string)note);
			}

			internal static void AddEntry(object list, object key, object record)
			{
				((DualStoreDictionary)list).Add(key, record);
			}

			/// <summary>
			/// string.Concat on objects turns null into empty and numbers into their ToString text,
			/// so "a" and 3 give "a3".
			/// </summary>
			internal static object JoinKeys(object first, object second)
			{
				return string.Concat(first, second);
			}

			internal static void RemoveEntry(object list, object key)
			{
				((DualStoreDictionary)list).Remove(key);
			}
		}

		/// <summary>
		/// Holds the report's sections in the order they were added, reachable by position or by
		/// name.
		/// </summary>
		internal class GraphNode : ICollection, IEnumerable
		{
			private object sections;

			public ReportSection this[int index]
			{
				get { return (ReportSection)GetSectionAt(sections, index); }
			}

			/// <summary>
			/// Returns null when no section has that name.
			/// </summary>
			public ReportSection this[string name]
			{
				get { return (ReportSection)GetSectionByName(sections, name); }
			}

			public int Count
			{
				get { return GetSectionCount(sections); }
			}

			public object SyncRoot
			{
				get { return GetSyncRoot(sections); }
			}

			public bool IsSynchronized
			{
				get { return IsListSynchronized(sections); }
			}

			/// <summary>
			/// Each section is stored under its Name, and OrderedDictionary.Add throws
			/// ArgumentException if that name is already a key.
			/// </summary>
			public void Add(ReportSection section)
			{
				if (ContainsSection(sections, section))
				{
					throw new ArgumentException(StringTable.Strings.Get(3598));
				}
				AddSection(sections, GetSectionName(section), section);
			}

			/// <summary>
			/// Removing a name that is not present does nothing.
			/// </summary>
			public void Remove(string name)
			{
				RemoveSection(sections, name);
			}

			public void CopyTo(Array array, int index)
			{
				CopySectionsTo(sections, array, index);
			}

			/// <summary>
			/// Goes through ICollection.CopyTo, which DualStoreDictionary implements by copying
			/// values, so both overloads copy the sections in order.
			/// </summary>
			public void CopyTo(ReportSection[] array, int index)
			{
				CopyCollectionTo(sections, array, index);
			}

			/// <summary>
			/// Yields ReportSection objects, not key/value entries.
			/// </summary>
			public IEnumerator GetEnumerator()
			{
				return (IEnumerator)GetSectionEnumerator(sections);
			}

			public GraphNode()
			{
				sections = new DualStoreDictionary();
			}

			internal static object GetSectionAt(object list, int index)
			{
				return ((DualStoreDictionary)list).GetByIndex(index);
			}

			internal static object GetSectionByName(object list, object name)
			{
				return ((DualStoreDictionary)list)[name];
			}

			internal static int GetSectionCount(object list)
			{
				return ((DualStoreDictionary)list).Count;
			}

			internal static object GetSyncRoot(object list)
			{
				return ((DualStoreDictionary)list).SyncRoot;
			}

			internal static bool IsListSynchronized(object list)
			{
				return ((DualStoreDictionary)list).IsSynchronized;
			}

			internal static bool ContainsSection(object list, object key)
			{
				return ((DualStoreDictionary)list).Contains(key);
			}

			internal static object GetSectionName(object section)
			{
				return ((ReportSection)section).Name;
			}

			internal static void AddSection(object list, object key, object section)
			{
				((DualStoreDictionary)list).Add(key, section);
			}

			internal static void RemoveSection(object list, object key)
			{
				((DualStoreDictionary)list).Remove(key);
			}

			internal static void CopySectionsTo(object list, object array, int index)
			{
				((DualStoreDictionary)list).CopyTo((Array)array, index);
			}

			internal static void CopyCollectionTo(object list, object array, int index)
			{
				((ICollection)list).CopyTo((Array)array, index);
			}

			internal static object GetSectionEnumerator(object list)
			{
				return ((DualStoreDictionary)list).GetEntryEnumerator();
			}
		}

		internal partial class GraphWriter : IDisposable
		{
			/// <summary>
			/// Paired with buffer: SetIndent fills buffer with this many spaces, and WriteLine puts
			/// them in front of every line.
			/// </summary>
			private int indentLevel;
			/// <summary>
			/// When true, WriteFieldWithAttribute wraps each value in double quotes.
			/// </summary>
			private bool quoteValues;
			/// <summary>
			/// Start by default, Section after a header line, Closed after Close.
			/// </summary>
			private WriteState2 state;
			private char separator;
			private char keyValueSeparator;
			private TextWriter writer;
			private string newLine;
			private StringBuilder buffer;
			/// <summary>
			/// Set only when the TextWriter is a StreamWriter; otherwise it stays null.
			/// </summary>
			private Stream baseStream;
			private bool flushOnClose;

			public int GetIndent()
			{
				return indentLevel;
			}

			/// <summary>
			/// Rebuilds the prefix, so a value of 4 puts four spaces in front of each later line.
			/// Lines already written do not change.
			/// </summary>
			public void SetIndent(int value)
			{
				if (value < 0)
				{
					throw new ArgumentException(StringTable.Strings.Get(3652));
				}
				indentLevel = value;
				buffer.Remove(0, buffer.Length);
				for (int i = 0; i < value; i++)
				{
					buffer.Append(' ');
				}
			}

			public bool GetQuoteValues()
			{
				return quoteValues;
			}

			public void SetQuoteValues(bool value)
			{
				quoteValues = value;
			}

			public WriteState2 GetState()
			{
				return state;
			}

			public char GetSeparator()
			{
				return separator;
			}

			public void SetSeparator(char value)
			{
				separator = value;
			}

			public char GetKeyValueSeparator()
			{
				return keyValueSeparator;
			}

			public void SetKeyValueSeparator(char value)
			{
				keyValueSeparator = value;
			}

			public Stream GetBaseStream()
			{
				return baseStream;
			}

			public GraphWriter(TextWriter textWriter)
			{
				// Default line shape is key=value;note, with no indent because buffer starts
				// empty.
				separator = ';';
				keyValueSeparator = '=';
				newLine = StringTable.Strings.Get(3710);
				buffer = new StringBuilder();
				writer = textWriter;
				StreamWriter streamWriter = textWriter as StreamWriter;
				if (streamWriter != null)
				{
					baseStream = streamWriter.BaseStream;
				}
			}

			/// <summary>
			/// Because state becomes Closed, every public write method throws
			/// ObjectDisposedException afterwards.
			/// </summary>
			public void Close()
			{
				writer.Close();
				state = WriteState2.Closed;
			}

			public void Flush()
			{
				writer.Flush();
			}

			public override string ToString()
			{
				// The writer's own ToString; for a StringWriter this is the text written so far.
				return writer.ToString();
			}

			public void WriteField(string name)
			{
				ThrowIfClosed();
				state = WriteState2.Section;
				// Header line: the section name between a fixed prefix and a fixed suffix.
				WriteLine(StringTable.Strings.Get(3718) + name + StringTable.Strings.Get(3724));
			}

			public void WriteKeyValue(string name, string note)
			{
				ThrowIfClosed();
				state = WriteState2.Section;
				// Same header as WriteField, followed by the separator and the note when the note
				// is not null.
				WriteLine(StringTable.Strings.Get(3718) + name + StringTable.Strings.Get(3724) + FormatAttribute(note));
			}

			public void Dispose()
			{
				Close();
			}

			public void ThrowIfClosed()
			{
				if (state == WriteState2.Closed)
				{
					throw new ObjectDisposedException(GetType().Name);
				}
			}

			/// <summary>
			/// Has no closed check of its own; the public write methods make that check before they
			/// call it.
			/// </summary>
			public void WriteLine(string text)
			{
				writer.Write(buffer.ToString() + text + newLine);
			}

			/// <summary>
			/// Empty for a null note, else the separator followed by the note.
			/// </summary>
			public string FormatAttribute(string note)
			{
				// With the default separator, note "x" gives ";x".
				return note == null ? "" : separator + note;
			}

			/// <summary>
			/// A null text gives a blank line, any other text a comment line.
			/// </summary>
			public void WriteComment(string text)
			{
				ThrowIfClosed();
				WriteLine(FormatAttribute(text));
			}

			public void WriteFieldWithAttribute(string key, string value, string note)
			{
				ThrowIfClosed();
				if (quoteValues)
				{
					// For example, abc becomes "abc", and a null value becomes two quotes.
					value = "\"" + value + "\"";
				}
				// With the defaults and no indent, key k, value v and note n give the line k=v;n.
				WriteLine(key + keyValueSeparator + value + FormatAttribute(note));
			}
		}

		/// <summary>
		/// The states that GraphWriter.GetState reports.
		/// </summary>
		internal enum WriteState2
		{
			Start,
			Section,
			Closed
		}

		/// <summary>
		/// Key/value pairs kept in the order they were added, reached by key and by position.
		/// </summary>
		internal class DualStoreDictionary : ICollection
		{
			/// <summary>
			/// OrderedDictionary gives lookup by key and by position while keeping insertion order.
			/// </summary>
			private OrderedDictionary entries = new OrderedDictionary();

			/// <summary>
			/// Null when the key is absent.
			/// </summary>
			public object this[object key]
			{
				get { return entries[key]; }
			}

			public int Count
			{
				get { return entries.Count; }
			}

			public object SyncRoot
			{
				get { return ((ICollection)entries).SyncRoot; }
			}

			public bool IsSynchronized
			{
				// Always false, because this class does no locking of its own.
				get { return false; }
			}

			public void Add(object key, object value)
			{
				entries.Add(key, value);
			}

			public void Remove(object key)
			{
				entries.Remove(key);
			}

			public bool Contains(object key)
			{
				return entries.Contains(key);
			}

			public object GetByIndex(int index)
			{
				return entries[index];
			}

			/// <summary>
			/// Copies the values, in order.
			/// </summary>
			public void CopyTo(Array array, int index)
			{
				entries.Values.CopyTo(array, index);
			}

			public IEnumerator GetEntryEnumerator()
			{
				// Enumerates values only, in insertion order.
				return entries.Values.GetEnumerator();
			}

			/// <summary>
			/// Makes foreach over the ICollection see the same values as GetEntryEnumerator.
			/// </summary>
			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEntryEnumerator();
			}
		}
	}
}
