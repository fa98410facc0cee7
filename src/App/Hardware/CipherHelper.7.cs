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
		/// Parser error that can report where parsing failed. Line and column come from the
		/// attached GraphSource when there is one.
		/// </summary>
		[Serializable]
		internal sealed class ConfigException : SystemException
		{
			private object section;

			/// <summary>
			/// Stays empty for the (message, inner) constructor, which never assigns it.
			/// </summary>
			private object detailText = "";

			[MethodImpl(MethodImplOptions.NoInlining)]
			public int Column()
			{
				// With no source attached, the column is 0.
				if (this.section != null)
				{
					return ((CipherHelper.GraphSource)this.section).gD19VR8fx9();
				}
				return 0;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public int Line()
			{
				if (this.section != null)
				{
					// The line comes from the attached source, or 0 when there is none.
					return ((CipherHelper.GraphSource)this.section).sRY9Q5Efh5();
				}
				return 0;
			}

			public override string Message
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					// Without a source, the plain message is returned, with no line or column
					// added.
					if (this.section == null)
					{
						return base.Message;
					}
					// The invariant culture keeps the line and column digits the same on every
					// machine.
					return string.Format(CultureInfo.InvariantCulture, StringTable.Strings.iAGT7PZUW(3162), new object[]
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
				this.detailText = StringTable.Strings.iAGT7PZUW(3228);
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

			[MethodImpl(MethodImplOptions.NoInlining)]
			private ConfigException(SerializationInfo info, StreamingContext context) : base(info, context)
			{
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override void GetObjectData(SerializationInfo info, StreamingContext context)
			{
				base.GetObjectData(info, context);
				// Line and column are written only when a source is attached. Otherwise only the
				// base exception data is stored.
				if (this.section == null)
				{
					return;
				}
				info.AddValue(StringTable.Strings.iAGT7PZUW(3274), ((CipherHelper.GraphSource)this.section).sRY9Q5Efh5());
				info.AddValue(StringTable.Strings.iAGT7PZUW(3298), ((CipherHelper.GraphSource)this.section).gD19VR8fx9());
			}
		}

		internal partial class NodeRecord
		{
			private CipherHelper.WriteState kind;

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
		}

		internal sealed partial class GraphFile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			private void ParseSection(CipherHelper.GraphSource source)
			{
				bool inSection;
				CipherHelper.ReportSection section;
				CipherHelper.WriteState state;
				// Reading is switched off before the first step is pulled.
				GraphFile.SetSectionReading(source, false);
				// Text lines read before the first header go to this.sections. Once any header has
				// been seen, they are appended to the current section instead, and this flag never
				// returns to false.
				inSection = false;
				section = null;
				while (GraphFile.HasMoreLines(source))
				{
					state = GraphFile.ReadSectionStep(source);
					switch (state)
					{
					case CipherHelper.WriteState.Section:
						inSection = true;
						// A header whose name FindSetting already resolves is first passed to
						// Remove2. The new section is added whether or not that happens, so a
						// repeated name never skips the add.
						if (GraphFile.FindSetting(this.settingList, GraphFile.ReadSectionName(source)) != null)
						{
							GraphFile.RegisterSetting(this.settingList, GraphFile.ReadSectionName(source));
						}
						// The name is read from the source again rather than kept from the check
						// above. All three reads happen within the same step, before the next
						// ReadSectionStep.
						section = new CipherHelper.ReportSection((string)GraphFile.ReadSectionName(source), (string)GraphFile.ReadSectionText(source));
						GraphFile.AddSetting(this.settingList, section);
						break;
					case CipherHelper.WriteState.Entry:
						GraphFile.UpdateSetting(section, GraphFile.ReadSectionName(source), GraphFile.ReadSectionBody(source), GraphFile.ReadSectionText(source));
						break;
					case CipherHelper.WriteState.Text:
						if (inSection)
						{
							GraphFile.AppendSettingText(section, GraphFile.ReadSectionText(source));
						}
						else
						{
							GraphFile.AddSection(this.sections, GraphFile.ReadSectionText(source));
						}
						break;
					}
				}
				// This runs only when the loop ends normally. An exception thrown by any step
				// leaves ResetSection uncalled.
				GraphFile.ResetSection(source);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private CipherHelper.GraphSource ReadSection(TextReader reader, CipherHelper.ReadOptions options)
			{
				CipherHelper.GraphSource source = new CipherHelper.GraphSource(reader);
				switch (options)
				{
				case CipherHelper.ReadOptions.SectionsOnly:
					GraphFile.SetSectionActive(source, false);
					GraphFile.SetSectionEnded(source, true);
					break;
				case CipherHelper.ReadOptions.ColonSeparated:
					GraphFile.SetSectionActive(source, false);
					// The colon is the only separator given in this mode.
					GraphFile.SplitByColon(source, new char[]
					{
						':'
					});
					break;
				}
				return source;
			}

			/// <summary>
			/// Each helper below is a thin cast-and-call wrapper. A mismatched argument type throws
			/// InvalidCastException, and null fails for value-type casts.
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
			internal static void InvokeWriteSection(object writer, object name)
			{
				((CipherHelper.GraphWriter)writer).aGbWNegoD0((string)name);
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
			internal static object ReadSettingAt(object node, int index)
			{
				return ((CipherHelper.GraphNode)node).aA3WCoNrbJ(index);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadSettingName(object section)
			{
				return ((CipherHelper.ReportSection)section).Name;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadSettingValue(object section)
			{
				return ((CipherHelper.ReportSection)section).lo0WaNAaXp();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InvokeWriteSetting(object writer, object key, object value)
			{
				((CipherHelper.GraphWriter)writer).WriteKeyValue((string)key, (string)value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadSettingPart(object section, int index)
			{
				return ((CipherHelper.ReportSection)section).w5AWZ1ragB(index);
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
				return ((CipherHelper.NodeRecord)record).KuD9RlcPM8();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadTokenValue(object record)
			{
				return ((CipherHelper.NodeRecord)record).Q5q9ngAdYl();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InvokeWriteSettingIn(object writer, object field, object attribute, object value)
			{
				((CipherHelper.GraphWriter)writer).WriteFieldWithAttribute((string)field, (string)attribute, (string)value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int ReadSettingCount(object section)
			{
				return ((CipherHelper.ReportSection)section).N7cWsTE0xU();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int ReadListCount(object node)
			{
				return ((CipherHelper.GraphNode)node).Count;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void InvokeFlush(object writer)
			{
				((CipherHelper.GraphWriter)writer).Close2();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void CloseWriter(object writer)
			{
				((TextWriter)writer).Close();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetSectionReading(object source, bool value)
			{
				((CipherHelper.GraphSource)source).lSkWYW3V9P(value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static CipherHelper.WriteState ReadSectionStep(object source)
			{
				return ((CipherHelper.GraphSource)source).ebe9ytsmvu();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadSectionText(object source)
			{
				return ((CipherHelper.GraphSource)source).dyB9E9bhWT();
			}

			/// <summary>
			/// Returns the index at which ArrayList stored the item.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static int AddSection(object list, object item)
			{
				return ((ArrayList)list).Add(item);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void AppendSettingText(object section, object text)
			{
				((CipherHelper.ReportSection)section).BeginRow((string)text);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadSectionName(object source)
			{
				return ((CipherHelper.GraphSource)source).Name;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object FindSetting(object node, object name)
			{
				return ((CipherHelper.GraphNode)node).gC4WcRucik((string)name);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void RegisterSetting(object node, object name)
			{
				((CipherHelper.GraphNode)node).Remove2((string)name);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void AddSetting(object node, object section)
			{
				((CipherHelper.GraphNode)node).Add2((CipherHelper.ReportSection)section);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static object ReadSectionBody(object source)
			{
				return ((CipherHelper.GraphSource)source).dew96dpItT();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void UpdateSetting(object section, object name, object body, object text)
			{
				((CipherHelper.ReportSection)section).SetCell((string)name, (string)body, (string)text);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static bool HasMoreLines(object source)
			{
				return ((CipherHelper.GraphSource)source).Uhp9HATEZJ();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void ResetSection(object source)
			{
				((CipherHelper.GraphSource)source).UUK9moCxEB();
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetSectionActive(object source, bool value)
			{
				((CipherHelper.GraphSource)source).YaCWeMAchX(value);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SplitByColon(object source, object separators)
			{
				((CipherHelper.GraphSource)source).WxR9IjFlbR((char[])separators);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			internal static void SetSectionEnded(object source, bool value)
			{
				((CipherHelper.GraphSource)source).eitWlhZy99(value);
			}
		}
	}
}
