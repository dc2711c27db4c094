using System.ComponentModel;
using System.Windows.Controls;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.Filters
{
    /// <summary>
    /// The model of a column filter's UI. Its UI sets Value, which is reported through
    /// PropertyChanged; a value set from outside with SetValueFromOutside reaches the UI through
    /// ValueChanged and is not reported back.
    /// </summary>
    public abstract class BasicFilterType : INotifyPropertyChanged
    {
        private BasicFilterValue value;
        private bool isValueFromOutside;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public abstract Control Content { get; }

        public BasicFilterValue Value
        {
            get { return value; }
            set
            {
                this.value = value;
                if (!isValueFromOutside)
                    OnPropertyChanged("Value");
            }
        }

        public void SetValueFromOutside(BasicFilterValue newValue)
        {
            isValueFromOutside = true;
            try
            {
                ValueChanged(newValue);
            }
            finally
            {
                isValueFromOutside = false;
            }
            value = newValue;
        }

        /// <summary>
        /// Shows a value set from outside in the UI.
        /// </summary>
        protected virtual void ValueChanged(BasicFilterValue newValue)
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
