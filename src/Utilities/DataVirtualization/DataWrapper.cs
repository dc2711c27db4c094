using System.ComponentModel;

namespace Utilities.DataVirtualization
{
    /// <summary>
    /// Holds an item of an async virtualizing collection, loading until its Data arrives. Two
    /// wrappers are equal when their data are, so a selection made with a new wrapper finds the
    /// collection's own; two still loading only when they are the same wrapper.
    /// </summary>
    public class DataWrapper<T> : IDataWrapper, INotifyPropertyChanged
    {
        private T data;

        public event PropertyChangedEventHandler PropertyChanged;

        public T Data
        {
            get { return data; }
            set
            {
                data = value;
                OnPropertyChanged("Data");
                OnPropertyChanged("UnifiedData");
                OnPropertyChanged("IsLoading");
            }
        }

        public object UnifiedData
        {
            get { return Data; }
            set { Data = (T)value; }
        }

        public bool IsLoading
        {
            get { return data == null; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as DataWrapper<T>;
            return other != null && (data == null ? ReferenceEquals(this, other) : Equals(data, other.data));
        }

        public override int GetHashCode()
        {
            return data == null ? base.GetHashCode() : data.GetHashCode();
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
