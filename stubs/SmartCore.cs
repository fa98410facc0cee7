// Stand-in for the SmartCore framework the product is built on, which is not available here.
// It holds only the members NetworkLib uses: the data element base, the element manager base,
// the property-change base, the identifier interface and the byte order.
using System.ComponentModel;

namespace SmartCore
{
    public class DataElement
    {
        public object Value { get; set; }

        public ulong RawValue { get; set; }
    }

    public class DataElementManager
    {
    }

    public class Observable : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NofityPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public interface Identifier
    {
    }

    public enum ByteOrder
    {
        Intel,
        BigEndian
    }
}
