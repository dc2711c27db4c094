/*
 * Shows two language texts side by side in a UserControl whose XAML supplies PART_FirstText and
 * PART_SecondText. Change callbacks copy each text, brush, weight and style property into its
 * part. LocalizePropertyPath binds FirstText and SecondText to a DataContext property with the
 * suffixes 1 and 2. Unlike the single-language controls, both variants stay visible. The shared
 * LocalizationControls.MainLanguage only decides, through updatePartsLayout, which part sits in
 * column 0 and which in column 2. That layout is set at construction and on each language change
 * while the control is loaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ControlLibrary.SpecialControls
{
    /// <summary>
    /// Interaction logic for LocalizationTextBlock.xaml
    /// </summary>
    public partial class LocalizationTextBlock : UserControl
    {
        public LocalizationTextBlock()
        {
            // InitializeComponent must run first, because it creates the PART_ elements that every
            // callback and the copies below write to.
            InitializeComponent();

            // - 订阅多语言切换时候的控制事件;
            // - 已经需要更新文字内容;
            LocalizationControls.FollowMainLanguage(this, LocalizationTextBlock_MainLanguageChanged);
            // Change callbacks never fire for registration defaults, and here every property still
            // holds its default. Without these copies, the parts would not receive the Green and
            // Blue foregrounds or the Normal weight and style.
            PART_FirstText.Text = FirstText;
            PART_FirstText.Foreground = FirstForeground;
            PART_FirstText.FontWeight = FirstFontWeight;
            PART_FirstText.FontStyle = FirstFontStyle;
            PART_SecondText.Text = SecondText;
            PART_SecondText.Foreground = SecondForeground;
            PART_SecondText.FontWeight = SecondFontWeight;
            PART_SecondText.FontStyle = SecondFontStyle;

            // - 更新布局（若需要）
            updatePartsLayout();
        }

        #region LocalizationControlClient Implementation

        private void LocalizationTextBlock_MainLanguageChanged(object sender, EventArgs e)
        {
            updatePartsLayout();
        }

        /// <summary>
        /// Example: under E_VisibleLanguage.First the first text is in column 0 and the second in
        /// column 2; any other language swaps them, so the main language always takes column 0.
        /// Only Grid.Column changes, so each part keeps its own text and styling.
        /// </summary>
        private void updatePartsLayout()
        {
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
        #endregion

        #region FirstText Dependency Property

        /// <summary>
        /// Normally filled by the one-way binding that LocalizePropertyPath creates; the next path
        /// change replaces whatever it held.
        /// </summary>
        public static readonly DependencyProperty FirstTextProperty = DependencyProperty.Register("FirstText",
            typeof(string), typeof(LocalizationTextBlock), new PropertyMetadata(null, OnFirstTextChanged));


        protected static void OnFirstTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBlock)d).OnFirstTextChanged(e);
        }

        /// <summary>
        /// When a cleared binding drops the value back to null, the `as` cast yields null and the
        /// part is emptied.
        /// </summary>
        protected void OnFirstTextChanged(DependencyPropertyChangedEventArgs e)
        {
            // - 绑定过程中，不进行属性操作;
            // - 否则因为bind失败产生的"该控件没有设置SourceProperty的Binding"异常;
            if (!isTextUpdating)
                PART_FirstText.Text = e.NewValue as string;
        }

        public string FirstText
        {
            get { return (string)GetValue(FirstTextProperty); }
            set { SetValue(FirstTextProperty, value); }
        }
        #endregion

        #region SecondText Dependency Property

        public static readonly DependencyProperty SecondTextProperty = DependencyProperty.Register("SecondText",
            typeof(string), typeof(LocalizationTextBlock), new PropertyMetadata(null, OnSecondTextChanged));


        protected static void OnSecondTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBlock)d).OnSecondTextChanged(e);
        }

        /// <summary>
        /// Mirrors OnFirstTextChanged for PART_SecondText, with the same guard.
        /// </summary>
        protected void OnSecondTextChanged(DependencyPropertyChangedEventArgs e)
        {
            // - 绑定过程中，不进行属性操作;
            // - 否则因为bind失败产生的"该控件没有设置SourceProperty的Binding"异常;
            if (!isTextUpdating)
                PART_SecondText.Text = e.NewValue as string;
        }

        public string SecondText
        {
            get { return (string)GetValue(SecondTextProperty); }
            set { SetValue(SecondTextProperty, value); }
        }
        #endregion

        #region LocalizePropertyPath Dependency Property

        public static readonly DependencyProperty LocalizePropertyPathProperty = DependencyProperty.Register("LocalizePropertyPath",
            typeof(string), typeof(LocalizationTextBlock), new PropertyMetadata(null, OnLocalizePropertyPathChanged));


        protected static void OnLocalizePropertyPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBlock)d).OnLocalizePropertyPathChanged(e);
        }

        /// <summary>
        /// Reads the path from e.NewValue, which already equals the property value. Example: path
        /// "Caption" binds FirstText to "Caption1" and SecondText to "Caption2" on the DataContext,
        /// and the text callbacks then push the bound values into the parts. Setting another path
        /// replaces both bindings. Unlike the other controls, this binding does not depend on the
        /// main language.
        /// </summary>
        protected void OnLocalizePropertyPathChanged(DependencyPropertyChangedEventArgs e)
        {
            string propertyPath = e.NewValue as string;
            if (string.IsNullOrEmpty(propertyPath))
            {
                // SetBinding takes no null binding, so the bindings are cleared instead.
                BindingOperations.ClearBinding(this, FirstTextProperty);
                // After ClearBinding both properties fall back to their default of null, and where
                // they held text, the change callbacks blank both parts.
                BindingOperations.ClearBinding(this, SecondTextProperty);
            }
            else
            {
                Binding boundInfo = new Binding(string.Format("{0}1", propertyPath));
                // One-way, so the control never writes text back into the source item.
                boundInfo.Mode = BindingMode.OneWay;
                this.SetBinding(FirstTextProperty, boundInfo);

                boundInfo = new Binding(string.Format("{0}2", propertyPath));
                boundInfo.Mode = BindingMode.OneWay;
                this.SetBinding(SecondTextProperty, boundInfo);
            }
        }

        public string LocalizePropertyPath
        {
            get { return (string)GetValue(LocalizePropertyPathProperty); }
            set { SetValue(LocalizePropertyPathProperty, value); }
        }
        #endregion

        #region FirstForeground Dependency Property

        /// <summary>
        /// The defaults differ, Green here and Blue for SecondForeground, so the two texts are
        /// colored differently unless brushes are set.
        /// </summary>
        public static readonly DependencyProperty FirstForegroundProperty = DependencyProperty.Register("FirstForeground",
            typeof(Brush), typeof(LocalizationTextBlock), new PropertyMetadata(Brushes.Green, OnFirstForegroundChanged));

        protected static void OnFirstForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBlock)d).OnFirstForegroundChanged(e);
        }

        protected void OnFirstForegroundChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only the part changes, not the control's own Foreground, so each text can carry its
            // own brush; a null brush reaches the part as null.
            PART_FirstText.Foreground = e.NewValue as Brush;
        }

        public Brush FirstForeground
        {
            get { return (Brush)GetValue(FirstForegroundProperty); }
            set { SetValue(FirstForegroundProperty, value); }
        }
        #endregion

        #region SecondForeground Dependency Property

        public static readonly DependencyProperty SecondForegroundProperty = DependencyProperty.Register("SecondForeground",
            typeof(Brush), typeof(LocalizationTextBlock), new PropertyMetadata(Brushes.Blue, OnSecondForegroundChanged));

        protected static void OnSecondForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBlock)d).OnSecondForegroundChanged(e);
        }

        protected void OnSecondForegroundChanged(DependencyPropertyChangedEventArgs e)
        {
            PART_SecondText.Foreground = e.NewValue as Brush;
        }

        public Brush SecondForeground
        {
            get { return (Brush)GetValue(SecondForegroundProperty); }
            set { SetValue(SecondForegroundProperty, value); }
        }
        #endregion

        #region FirstFontWeight Dependency Property

        public static readonly DependencyProperty FirstFontWeightProperty = DependencyProperty.Register("FirstFontWeight",
            typeof(FontWeight), typeof(LocalizationTextBlock), new PropertyMetadata(FontWeights.Normal, OnFirstFontWeightChanged));

        protected static void OnFirstFontWeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBlock)d).OnFirstFontWeightChanged(e);
        }

        protected void OnFirstFontWeightChanged(DependencyPropertyChangedEventArgs e)
        {
            // The unboxing cast cannot fail, because the property is registered as FontWeight and
            // WPF checks the value type before the callback runs.
            PART_FirstText.FontWeight = (FontWeight)e.NewValue;
        }

        public FontWeight FirstFontWeight
        {
            get { return (FontWeight)GetValue(FirstFontWeightProperty); }
            set { SetValue(FirstFontWeightProperty, value); }
        }
        #endregion

        #region SecondFontWeight Dependency Property

        public static readonly DependencyProperty SecondFontWeightProperty = DependencyProperty.Register("SecondFontWeight",
            typeof(FontWeight), typeof(LocalizationTextBlock), new PropertyMetadata(FontWeights.Normal, OnSecondFontWeightChanged));

        protected static void OnSecondFontWeightChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBlock)d).OnSecondFontWeightChanged(e);
        }

        protected void OnSecondFontWeightChanged(DependencyPropertyChangedEventArgs e)
        {
            PART_SecondText.FontWeight = (FontWeight)e.NewValue;
        }

        public FontWeight SecondFontWeight
        {
            get { return (FontWeight)GetValue(SecondFontWeightProperty); }
            set { SetValue(SecondFontWeightProperty, value); }
        }
        #endregion

        #region FirstFontStyle Dependency Property

        public static readonly DependencyProperty FirstFontStyleProperty = DependencyProperty.Register("FirstFontStyle",
            typeof(FontStyle), typeof(LocalizationTextBlock), new PropertyMetadata(FontStyles.Normal, OnFirstFontStyleChanged));

        protected static void OnFirstFontStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBlock)d).OnFirstFontStyleChanged(e);
        }

        protected void OnFirstFontStyleChanged(DependencyPropertyChangedEventArgs e)
        {
            // As with the weights, the registered FontStyle type guarantees this cast succeeds.
            PART_FirstText.FontStyle = (FontStyle)e.NewValue;
        }

        public FontStyle FirstFontStyle
        {
            get { return (FontStyle)GetValue(FirstFontStyleProperty); }
            set { SetValue(FirstFontStyleProperty, value); }
        }
        #endregion

        #region SecondFontStyle Dependency Property

        public static readonly DependencyProperty SecondFontStyleProperty = DependencyProperty.Register("SecondFontStyle",
            typeof(FontStyle), typeof(LocalizationTextBlock), new PropertyMetadata(FontStyles.Normal, OnSecondFontStyleChanged));

        protected static void OnSecondFontStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextBlock)d).OnSecondFontStyleChanged(e);
        }

        protected void OnSecondFontStyleChanged(DependencyPropertyChangedEventArgs e)
        {
            PART_SecondText.FontStyle = (FontStyle)e.NewValue;
        }

        public FontStyle SecondFontStyle
        {
            get { return (FontStyle)GetValue(SecondFontStyleProperty); }
            set { SetValue(SecondFontStyleProperty, value); }
        }
        #endregion

        #region Private Member

        /// <summary>
        /// While true, OnFirstTextChanged and OnSecondTextChanged skip copying into the parts. It
        /// starts false, so text changes pass through.
        /// </summary>
        private bool isTextUpdating = false;
        #endregion
    }
}
