/*
 * Edits one value in two languages side by side, through two inner text parts, PART_FirstText and
 * PART_SecondText. Each part takes its text, brush, font weight, font style, input mask and error
 * message from a First or Second dependency property, and each property's change callback copies
 * the new value into its part. The parts' text-changed handlers copy typed text back into
 * FirstText or SecondText, and isTextUpdating stops that round trip from writing into the box
 * being typed in. LocalizePropertyPath turns one base path into two two-way bindings, and
 * updatePartsLayout swaps the parts' grid columns so the main language sits in column 0.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ControlLibrary.TextBoxExtensions;

namespace ControlLibrary.SpecialControls
{
    public partial class LocalizationTextBox : UserControl
    {
        #region Properties

        /// <summary>
        /// Kept in step with PART_FirstText in both directions; once LocalizePropertyPath is set,
        /// it is also bound two-way to that path with "1" appended.
        /// </summary>
        public string FirstText
        {
            get { return (string)GetValue(FirstTextProperty); }
            set { SetValue(FirstTextProperty, value); }
        }

        /// <summary>
        /// Mirror of FirstText for PART_SecondText, bound to the path with "2" appended.
        /// </summary>
        public string SecondText
        {
            get { return (string)GetValue(SecondTextProperty); }
            set { SetValue(SecondTextProperty, value); }
        }

        /// <summary>
        /// Base name of a property pair on the data context; for "Name" the control binds FirstText
        /// to "Name1" and SecondText to "Name2". Null or empty removes both bindings.
        /// </summary>
        public string LocalizePropertyPath
        {
            get { return (string)GetValue(LocalizePropertyPathProperty); }
            set { SetValue(LocalizePropertyPathProperty, value); }
        }


        public Brush FirstForeground
        {
            get { return (Brush)GetValue(FirstForegroundProperty); }
            set { SetValue(FirstForegroundProperty, value); }
        }

        public Brush SecondForeground
        {
            get { return (Brush)GetValue(SecondForegroundProperty); }
            set { SetValue(SecondForegroundProperty, value); }
        }



        public FontWeight FirstFontWeight
        {
            get { return (FontWeight)GetValue(FirstFontWeightProperty); }
            set { SetValue(FirstFontWeightProperty, value); }
        }

        public FontWeight SecondFontWeight
        {
            get { return (FontWeight)GetValue(SecondFontWeightProperty); }
            set { SetValue(SecondFontWeightProperty, value); }
        }


        public FontStyle FirstFontStyle
        {
            get { return (FontStyle)GetValue(FirstFontStyleProperty); }
            set { SetValue(FirstFontStyleProperty, value); }
        }

        public FontStyle SecondFontStyle
        {
            get { return (FontStyle)GetValue(SecondFontStyleProperty); }
            set { SetValue(SecondFontStyleProperty, value); }
        }


        /// <summary>
        /// Reaches PART_FirstText only through its change callback, so the part keeps its own value
        /// until this property is set to something other than null.
        /// </summary>
        public string FirstInputErrorMessage
        {
            get { return (string)GetValue(FirstInputErrorMessageProperty); }
            set { SetValue(FirstInputErrorMessageProperty, value); }
        }

        public string SecondInputErrorMessage
        {
            get { return (string)GetValue(SecondInputErrorMessageProperty); }
            set { SetValue(SecondInputErrorMessageProperty, value); }
        }

        /// <summary>
        /// Like the error message, this is handed to PART_FirstText only on change; the constructor
        /// does not copy it.
        /// </summary>
        public string FirstRegularExpMask
        {
            get { return (string)GetValue(FirstRegularExpMaskProperty); }
            set { SetValue(FirstRegularExpMaskProperty, value); }
        }

        public string SecondRegularExpMask
        {
            get { return (string)GetValue(SecondRegularExpMaskProperty); }
            set { SetValue(SecondRegularExpMaskProperty, value); }
        }

        #endregion //Properties

        #region Dependency Property Static Fields

        /// <summary>
        /// Default null; OnFirstTextChanged pushes each new value into PART_FirstText unless the
        /// change came from that part.
        /// </summary>
        public static readonly DependencyProperty FirstTextProperty =
            DependencyProperty.Register("FirstText", typeof(string), typeof(LocalizationTextBox), new PropertyMetadata(null, new PropertyChangedCallback(OnFirstTextChanged)));

        public static readonly DependencyProperty SecondTextProperty =
            DependencyProperty.Register("SecondText", typeof(string), typeof(LocalizationTextBox), new PropertyMetadata(null, new PropertyChangedCallback(OnSecondTextChanged)));

        /// <summary>
        /// Changing the path rebuilds or removes the FirstText and SecondText bindings in
        /// OnLocalizePropertyPathChanged.
        /// </summary>
        public static readonly DependencyProperty LocalizePropertyPathProperty =
          DependencyProperty.Register("LocalizePropertyPath", typeof(string), typeof(LocalizationTextBox), new PropertyMetadata(null, new PropertyChangedCallback(OnLocalizePropertyPathChanged)));

        /// <summary>
        /// Callbacks fire only when a value changes, so the Green and Blue brush defaults reach the
        /// parts only because the constructor copies them.
        /// </summary>
        public static readonly DependencyProperty FirstForegroundProperty =
            DependencyProperty.Register("FirstForeground", typeof(Brush), typeof(LocalizationTextBox), new PropertyMetadata(Brushes.Green, new PropertyChangedCallback(OnFirstForegroundChanged)));

        public static readonly DependencyProperty SecondForegroundProperty =
            DependencyProperty.Register("SecondForeground", typeof(Brush), typeof(LocalizationTextBox), new PropertyMetadata(Brushes.Blue, new PropertyChangedCallback(OnSecondForegroundChanged)));

        public static readonly DependencyProperty FirstFontWeightProperty =
            DependencyProperty.Register("FirstFontWeight", typeof(FontWeight), typeof(LocalizationTextBox), new PropertyMetadata(FontWeights.Normal, new PropertyChangedCallback(OnFirstFontWeightChanged)));


        public static readonly DependencyProperty SecondFontWeightProperty =
            DependencyProperty.Register("SecondFontWeight", typeof(FontWeight), typeof(LocalizationTextBox), new PropertyMetadata(FontWeights.Normal, new PropertyChangedCallback(OnSecondFontWeightChanged)));


        public static readonly DependencyProperty FirstFontStyleProperty =
            DependencyProperty.Register("FirstFontStyle", typeof(FontStyle), typeof(LocalizationTextBox), new PropertyMetadata(FontStyles.Normal, new PropertyChangedCallback(OnFirstFontStyleChanged)));


        public static readonly DependencyProperty SecondFontStyleProperty =
            DependencyProperty.Register("SecondFontStyle", typeof(FontStyle), typeof(LocalizationTextBox), new PropertyMetadata(FontStyles.Normal, new PropertyChangedCallback(OnSecondFontStyleChanged)));


        public static readonly DependencyProperty FirstInputErrorMessageProperty =
            DependencyProperty.Register("FirstInputErrorMessage", typeof(string), typeof(LocalizationTextBox), new PropertyMetadata(null, new PropertyChangedCallback(OnFirstInputErrorMessageChanged)));

        public static readonly DependencyProperty SecondInputErrorMessageProperty =
            DependencyProperty.Register("SecondInputErrorMessage", typeof(string), typeof(LocalizationTextBox), new PropertyMetadata(null, new PropertyChangedCallback(OnSecondInputErrorMessageChanged)));

        public static readonly DependencyProperty FirstRegularExpMaskProperty =
            DependencyProperty.Register("FirstRegularExpMask", typeof(string), typeof(LocalizationTextBox), new PropertyMetadata(null, new PropertyChangedCallback(OnFirstRegularExpMaskChanged)));

        public static readonly DependencyProperty SecondRegularExpMaskProperty =
            DependencyProperty.Register("SecondRegularExpMask", typeof(string), typeof(LocalizationTextBox), new PropertyMetadata(null, new PropertyChangedCallback(OnSecondRegularExpMaskChanged)));

        /// <summary>
        /// True only while a text-changed handler is writing a part's text into FirstText or
        /// SecondText. While it is set, the text callbacks skip writing the same text back into the
        /// part. One flag serves both parts.
        /// </summary>
        private bool isTextUpdating = false;

        #endregion // Dependency Property Static Fields

        #region Ctor

        public LocalizationTextBox()
        {
            // Must run first: it creates PART_FirstText and PART_SecondText, which every following
            // line uses.
            InitializeComponent();
            // Registers LocalizationTextBox_MainLanguageChanged with LocalizationControls for this
            // control.
            LocalizationControls.FollowMainLanguage(this, LocalizationTextBox_MainLanguageChanged);

            // explicitly set property 
            PART_FirstText.Text = FirstText;
            // No change callback has fired yet, so without these copies the default brushes,
            // weights and styles would never reach the parts.
            PART_FirstText.Foreground = FirstForeground;
            PART_FirstText.FontWeight = FirstFontWeight;
            PART_FirstText.FontStyle = FirstFontStyle;

            PART_SecondText.Text = SecondText;
            PART_SecondText.Foreground = SecondForeground;
            PART_SecondText.FontWeight = SecondFontWeight;
            PART_SecondText.FontStyle = SecondFontStyle;

            // Runs once here for the initial order. After that it runs when the main language
            // changes.
            updatePartsLayout();
        }

        #endregion // Ctor

        #region Events

        /// <summary>
        /// Reruns the column placement so the parts follow the new main language.
        /// </summary>
        private void LocalizationTextBox_MainLanguageChanged(object sender, EventArgs e)
        {
            updatePartsLayout();
        }

        #endregion //Events


        #region private methods

        /// <summary>
        /// Puts the main-language part in grid column 0 and the other in column 2; neither part is
        /// placed in column 1.
        /// </summary>
        private void updatePartsLayout()
        {
            // With MainLanguage First, the first text sits left in column 0; with any other value,
            // the second text moves to column 0 and the first to column 2.
            if (LocalizationControls.MainLanguage == E_VisibleLanguage.First)
            {
                PART_FirstText.SetValue(Grid.ColumnProperty, 0);
                PART_SecondText.SetValue(Grid.ColumnProperty, 2);
            }
            else
            {
                PART_FirstText.SetValue(Grid.ColumnProperty, 2);
                PART_SecondText.SetValue(Grid.ColumnProperty, 0);
            }
        }

        #endregion //private methods

        #region Property Changed Handlers

        /// <summary>
        /// WPF calls the static callback; the cast holds because the property is registered on this
        /// type, and the call is forwarded to the instance overload. Every callback pair below
        /// follows this pattern.
        /// </summary>
        protected static void OnFirstRegularExpMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnFirstRegularExpMaskChanged(e);
        }

        /// <summary>
        /// The as-cast turns a non-string value into null; a cleared property is passed on as null.
        /// </summary>
        protected void OnFirstRegularExpMaskChanged(DependencyPropertyChangedEventArgs e)
        {
            // actual set property
            PART_FirstText.RegularExpMask = e.NewValue as string;
        }

        protected static void OnSecondRegularExpMaskChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnSecondRegularExpMaskChanged(e);
        }

        protected void OnSecondRegularExpMaskChanged(DependencyPropertyChangedEventArgs e)
        {
            // actual set property
            PART_SecondText.RegularExpMask = e.NewValue as string;
        }



        protected static void OnFirstInputErrorMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnFirstInputErrorMessageChanged(e);
        }

        protected void OnFirstInputErrorMessageChanged(DependencyPropertyChangedEventArgs e)
        {
            // actual set property
            PART_FirstText.InputErrorMessage = e.NewValue as string;
        }

        protected static void OnSecondInputErrorMessageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnSecondInputErrorMessageChanged(e);
        }

        protected void OnSecondInputErrorMessageChanged(DependencyPropertyChangedEventArgs e)
        {
            // actual set property
            PART_SecondText.InputErrorMessage = e.NewValue as string;
        }



        protected static void OnFirstTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnFirstTextChanged(e);
        }

        /// <summary>
        /// Example: typing "a" into PART_FirstText sets the flag, sets FirstText to "a", and this
        /// callback then skips the part, so the box is not re-assigned its own text while being
        /// edited.
        /// </summary>
        protected void OnFirstTextChanged(DependencyPropertyChangedEventArgs e)
        {
            if(!isTextUpdating)
                PART_FirstText.Text = e.NewValue as string;
        }

        protected static void OnSecondTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnSecondTextChanged(e);
        }

        protected void OnSecondTextChanged(DependencyPropertyChangedEventArgs e)
        {
            if(!isTextUpdating)
                PART_SecondText.Text = e.NewValue as string;
        }

        protected static void OnLocalizePropertyPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnLocalizePropertyPathChanged(e);
        }

        /// <summary>
        /// Null or empty removes both bindings; any other path binds the two text properties to
        /// path+"1" and path+"2".
        /// </summary>
        protected void OnLocalizePropertyPathChanged(DependencyPropertyChangedEventArgs e)
        {
            string path = e.NewValue as string;
            if (string.IsNullOrEmpty(path))
            {
                // Bindings set earlier are removed, and the properties drop back to their default
                // null, which the text callbacks pass on to the parts.
                BindingOperations.ClearBinding(this, FirstTextProperty);
                BindingOperations.ClearBinding(this, SecondTextProperty);
            }
            else
            {
                // No Source is given, so the path resolves against the control's inherited
                // DataContext, such as the row item in a DataGrid cell.
                Binding b = new Binding(string.Format("{0}1", path));
                // Writes each keystroke to the source at once instead of waiting for focus to
                // leave.
                b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                b.Mode = BindingMode.TwoWay;
                this.SetBinding(FirstTextProperty, b);

                // A separate Binding object is built for the second property with the "2" suffix,
                // using the same trigger and mode.
                b = new Binding(string.Format("{0}2", path));
                b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
                b.Mode = BindingMode.TwoWay;
                this.SetBinding(SecondTextProperty, b);
            }
        }




        protected static void OnFirstForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnFirstForegroundChanged(e);
        }

        /// <summary>
        /// A cleared or non-Brush value arrives as null through the as-cast.
        /// </summary>
        protected void OnFirstForegroundChanged(DependencyPropertyChangedEventArgs e)
        {
            // actual set property
            PART_FirstText.Foreground = e.NewValue as Brush;
        }

        protected static void OnSecondForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnSecondForegroundChanged(e);
        }

        protected void OnSecondForegroundChanged(DependencyPropertyChangedEventArgs e)
        {
            // actual set property
            PART_SecondText.Foreground = e.NewValue as Brush;
        }


        protected static void OnFirstFontWeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnFirstFontWeightChanged(e);
        }

        /// <summary>
        /// An unboxing cast; FontWeight is a value type, so the new value is never null here.
        /// </summary>
        protected void OnFirstFontWeightChanged(DependencyPropertyChangedEventArgs e)
        {
            // actual set property
            PART_FirstText.FontWeight = (FontWeight)e.NewValue;
        }

        protected static void OnSecondFontWeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnSecondFontWeightChanged(e);
        }

        protected void OnSecondFontWeightChanged(DependencyPropertyChangedEventArgs e)
        {
            // actual set property
            PART_SecondText.FontWeight = (FontWeight)e.NewValue;
        }





        protected static void OnFirstFontStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnFirstFontStyleChanged(e);
        }

        /// <summary>
        /// Also an unboxing cast of a non-nullable value type, like the font weight callbacks.
        /// </summary>
        protected void OnFirstFontStyleChanged(DependencyPropertyChangedEventArgs e)
        {
            // actual set property
            PART_FirstText.FontStyle = (FontStyle)e.NewValue;
        }

        protected static void OnSecondFontStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBox)d).OnSecondFontStyleChanged(e);
        }

        protected void OnSecondFontStyleChanged(DependencyPropertyChangedEventArgs e)
        {
            // actual set property
            PART_SecondText.FontStyle = (FontStyle)e.NewValue;
        }


        #endregion // Property Changed Handlers

        /// <summary>
        /// Raising the flag around SetValue makes OnFirstTextChanged skip the part. With a two-way
        /// binding active, SetValue also pushes the text straight to the source property.
        /// </summary>
        private void PART_FirstText_TextChanged(object sender, TextChangedEventArgs e)
        {
            isTextUpdating = true;
            SetValue(FirstTextProperty, PART_FirstText.Text);
            isTextUpdating = false;
        }

        private void PART_SecondText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same guarded write-back as the first part's handler, into SecondText.
            isTextUpdating = true;
            SetValue(SecondTextProperty, PART_SecondText.Text);
            isTextUpdating = false;
        }
    }
}
