using System.Windows.Controls;

namespace ControlLibrary.DataGridExtensions.DataGridFilters.Filters.TextFilter
{
    /// <summary>
    /// Filter for any column that is not an enum: the text typed gives a StartsWith
    /// TextFilterValue on the column's property, and no value while the text is empty.
    /// </summary>
    public class TextFilterViewModel : BasicFilterType
    {
        private readonly string propertyName;
        private TextFilterView content;
        private string text;

        public TextFilterViewModel(string propertyName)
        {
            this.propertyName = propertyName;
            Name = Resources.ResStrings.TextFilterName;
        }

        public override Control Content
        {
            get
            {
                if (content == null)
                    content = new TextFilterView { DataContext = this };
                return content;
            }
        }

        public string Text
        {
            get { return text; }
            set
            {
                text = value;
                OnPropertyChanged("Text");
                Value = string.IsNullOrEmpty(value) ? null : new TextFilterValue(value, TextFilterMode.StartsWith, propertyName);
            }
        }

        protected override void ValueChanged(BasicFilterValue newValue)
        {
            var textValue = newValue as TextFilterValue;
            text = textValue == null ? string.Empty : textValue.Text;
            OnPropertyChanged("Text");
        }
    }
}
