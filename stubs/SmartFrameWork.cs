// Stand-in for the SmartFrameWork attributes that describe how a property is shown; each keeps
// its argument and nothing reads them here.
using System;

namespace SmartFrameWork
{
    [AttributeUsage(AttributeTargets.Property)]
    public class GroupAttribute : Attribute
    {
        public GroupAttribute(string group)
        {
            Group = group;
        }

        public string Group { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(int column)
        {
            Column = column;
        }

        public int Column { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class TextAttribute : Attribute
    {
        public TextAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
