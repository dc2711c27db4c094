/*
 * A DataGrid template column that shows and edits a two-language value pair in each row. Its
 * constructor builds a display template around LocalizationTextBlock and an editing template
 * around LocalizationTextBox, and binds each cell control's properties to the column's own
 * properties of the same names. The editing control receives LocalizePropertyPath and builds its
 * text bindings against the row item, while the column uses the same path to choose its sort key
 * from the main language. HeaderForeground takes effect by replacing the header template with a
 * TextBlock drawn in that brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ControlLibrary.SpecialControls
{
    public class LocalizationTextColumn : System.Windows.Controls.DataGridTemplateColumn
    {
        #region Properties

        /// <summary>
        /// Handed to every cell control through the templates. For "Name", it also makes
        /// SortMemberPath "Name1" or "Name2".
        /// </summary>
        public string LocalizePropertyPath
        {
            get { return (string)GetValue(LocalizePropertyPathProperty); }
            set { SetValue(LocalizePropertyPathProperty, value); }
        }


        /// <summary>
        /// The defaults match LocalizationTextBox's, Green and Blue. There is no change callback;
        /// values reach the cells only through the template bindings.
        /// </summary>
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
        /// Changing this rebuilds HeaderTemplate, so any header template assigned from outside is
        /// replaced.
        /// </summary>
        public Brush HeaderForeground
        {
            get { return (Brush)GetValue(HeaderForegroundProperty); }
            set { SetValue(HeaderForegroundProperty, value); }
        }



        /// <summary>
        /// Only the editing template binds this and the other mask and message properties; the
        /// display template ignores them.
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
        /// Only this property and HeaderForeground have callbacks; the others need none because the
        /// template bindings carry them to the cells.
        /// </summary>
        public static readonly DependencyProperty LocalizePropertyPathProperty =
          DependencyProperty.Register("LocalizePropertyPath", typeof(string), typeof(LocalizationTextColumn), new PropertyMetadata(null, new PropertyChangedCallback(OnLocalizePropertyPathChanged)));

        public static readonly DependencyProperty FirstForegroundProperty =
            DependencyProperty.Register("FirstForeground", typeof(Brush), typeof(LocalizationTextColumn), new PropertyMetadata(Brushes.Green));

        public static readonly DependencyProperty SecondForegroundProperty =
            DependencyProperty.Register("SecondForeground", typeof(Brush), typeof(LocalizationTextColumn), new PropertyMetadata(Brushes.Blue));


        public static readonly DependencyProperty FirstFontWeightProperty =
            DependencyProperty.Register("FirstFontWeight", typeof(FontWeight), typeof(LocalizationTextColumn), new PropertyMetadata(FontWeights.Normal));


        public static readonly DependencyProperty SecondFontWeightProperty =
            DependencyProperty.Register("SecondFontWeight", typeof(FontWeight), typeof(LocalizationTextColumn), new PropertyMetadata(FontWeights.Normal));


        public static readonly DependencyProperty FirstFontStyleProperty =
            DependencyProperty.Register("FirstFontStyle", typeof(FontStyle), typeof(LocalizationTextColumn), new PropertyMetadata(FontStyles.Normal));


        public static readonly DependencyProperty SecondFontStyleProperty =
            DependencyProperty.Register("SecondFontStyle", typeof(FontStyle), typeof(LocalizationTextColumn), new PropertyMetadata(FontStyles.Normal));


        /// <summary>
        /// Default null, and no callback is given.
        /// </summary>
        public static readonly DependencyProperty FirstInputErrorMessageProperty =
            DependencyProperty.Register("FirstInputErrorMessage", typeof(string), typeof(LocalizationTextColumn), new PropertyMetadata(null, null));

        public static readonly DependencyProperty SecondInputErrorMessageProperty =
            DependencyProperty.Register("SecondInputErrorMessage", typeof(string), typeof(LocalizationTextColumn), new PropertyMetadata(null, null));

        public static readonly DependencyProperty FirstRegularExpMaskProperty =
            DependencyProperty.Register("FirstRegularExpMask", typeof(string), typeof(LocalizationTextColumn), new PropertyMetadata(null, null));

        public static readonly DependencyProperty SecondRegularExpMaskProperty =
            DependencyProperty.Register("SecondRegularExpMask", typeof(string), typeof(LocalizationTextColumn), new PropertyMetadata(null, null));

        /// <summary>
        /// Default Blue. The callback rebuilds the header template on each change.
        /// </summary>
        public static readonly DependencyProperty HeaderForegroundProperty =
            DependencyProperty.Register("HeaderForeground", typeof(Brush), typeof(LocalizationTextColumn), new PropertyMetadata(Brushes.Blue, new PropertyChangedCallback(OnHeaderForegroundChanged)));


        #endregion // Dependency Property Static Fields

        #region Ctor

        public LocalizationTextColumn()
        {
            // The default never triggers the callback, so the first header template is built here
            // with the current brush.
            SetHeaderForeground(HeaderForeground);

            DataTemplate template = new DataTemplate();
            // The factory describes a control created for each edited cell; the bindings set on it
            // below are applied to every instance.
            template.VisualTree = new FrameworkElementFactory(typeof(LocalizationTextBox));
            // Setting the binding for our user control
            template.VisualTree.SetBinding(LocalizationTextBox.LocalizePropertyPathProperty, new Binding("LocalizePropertyPath") { Source = this });
            // Source = this makes each binding read the column instead of the cell's DataContext.
            // The DataContext is left as the row item, which the cell control's own path bindings
            // need.
            template.VisualTree.SetBinding(LocalizationTextBox.FirstForegroundProperty, new Binding("FirstForeground") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBox.FirstFontWeightProperty, new Binding("FirstFontWeight") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBox.FirstFontStyleProperty, new Binding("FirstFontStyle") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBox.FirstInputErrorMessageProperty, new Binding("FirstInputErrorMessage") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBox.FirstRegularExpMaskProperty, new Binding("FirstRegularExpMask") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBox.SecondForegroundProperty, new Binding("SecondForeground") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBox.SecondFontWeightProperty, new Binding("SecondFontWeight") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBox.SecondFontStyleProperty, new Binding("SecondFontStyle") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBox.SecondInputErrorMessageProperty, new Binding("SecondInputErrorMessage") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBox.SecondRegularExpMaskProperty, new Binding("SecondRegularExpMask") { Source = this });

            // Used only while a cell is being edited.
            CellEditingTemplate = template;

            template = new DataTemplate();
            // The display template binds the path and the visual properties, but no mask or error
            // message.
            template.VisualTree = new FrameworkElementFactory(typeof(LocalizationTextBlock));
            // Setting the binding for our user control
            template.VisualTree.SetBinding(LocalizationTextBlock.LocalizePropertyPathProperty, new Binding("LocalizePropertyPath") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBlock.FirstForegroundProperty, new Binding("FirstForeground") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBlock.FirstFontWeightProperty, new Binding("FirstFontWeight") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBlock.FirstFontStyleProperty, new Binding("FirstFontStyle") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBlock.SecondForegroundProperty, new Binding("SecondForeground") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBlock.SecondFontWeightProperty, new Binding("SecondFontWeight") { Source = this });
            template.VisualTree.SetBinding(LocalizationTextBlock.SecondFontStyleProperty, new Binding("SecondFontStyle") { Source = this });

            // Used for every cell that is not being edited.
            CellTemplate = template;
        }

        #endregion // Ctor

        #region Property Changed Handlers

        protected static void OnLocalizePropertyPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextColumn)d).OnLocalizePropertyPathChanged(e);
        }

        /// <summary>
        /// Null or empty clears the sort key. Otherwise the suffix follows the main language at the
        /// moment the path changes: "Name" with MainLanguage First gives "Name1", and any other
        /// language gives "Name2".
        /// </summary>
        protected void OnLocalizePropertyPathChanged(DependencyPropertyChangedEventArgs e)
        {
            string path = e.NewValue as string;
            if (string.IsNullOrEmpty(path))
            {
                SortMemberPath = null;
            }
            else
            {
                if (LocalizationControls.MainLanguage == E_VisibleLanguage.First)
                {
                    // e.NewValue holds the same string as path, so the result is the path with the
                    // suffix.
                    SortMemberPath = string.Format("{0}1", e.NewValue);
                }
                else
                {
                    SortMemberPath = string.Format("{0}2", e.NewValue);
                }
            }
        }

        protected static void OnHeaderForegroundChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((LocalizationTextColumn)d).OnHeaderForegroundChanged(e);
        }

        /// <summary>
        /// The cast lets a null brush through to SetHeaderForeground.
        /// </summary>
        protected void OnHeaderForegroundChanged(DependencyPropertyChangedEventArgs e)
        {
            SetHeaderForeground((Brush)e.NewValue);
        }

        /// <summary>
        /// A template's factory tree is fixed once the template is in use, so each brush change
        /// builds a new factory and a new DataTemplate. The empty Binding() binds Text to the
        /// header's DataContext, the column's Header: a Header of "Title" draws "Title" in brush b.
        /// </summary>
        protected void SetHeaderForeground(Brush b)
        {
            FrameworkElementFactory textBlock = new FrameworkElementFactory(typeof(TextBlock));
            textBlock.SetValue(TextBlock.ForegroundProperty, b);
            textBlock.SetBinding(TextBlock.TextProperty, new Binding());

            HeaderTemplate = new DataTemplate();
           // The tree is assigned right after the new template is created, before WPF uses it.
           HeaderTemplate.VisualTree = textBlock;
        }

        #endregion // Property Changed Handlers
    }
}
