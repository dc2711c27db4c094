/*
 * Lets the user pick a set of file paths, either every file directly in a chosen folder or several
 * files from an open-file dialog, and shows them in lstFileNames. The paths are exposed two ways
 * at once: as the FilePathList list and as the comma-joined FilesPathString. The two dependency
 * properties feed each other through their change callbacks, and the isUpdatingFilePathList flag
 * stops the string written from the list from being split back into a list. The button looks come
 * from static styles that are built once in the static constructor and assigned to each new
 * instance.
 */
using System.Collections.Generic;
using System.Windows;
using Utilities;
using Microsoft.Win32;
using System;
using System.Windows.Controls;
using System.IO;
using System.Linq;
using System.Text;
using System.ComponentModel;
using ControlLibrary.Resources;

namespace ControlLibrary.FileControls
{
    /// <summary>
    /// элемент для выбора списка файлов
    /// Interaction logic for FileListSelector.xaml
    /// </summary>
    public partial class FileListSelector
    {
        #region Dependency properties

        /// <summary>
        /// Both properties default to null, and each change callback rewrites the other property,
        /// so a binding to either one keeps both in step. A callback runs only when the value
        /// changes, and assigning a new list instance counts as a change.
        /// </summary>
        public static readonly DependencyProperty FilePathListProperty = DependencyProperty.Register("FilePathList", typeof(List<string>), typeof(FileListSelector), new PropertyMetadata(null, OnFilePathListChanged));
        public static readonly DependencyProperty FilesPathStringProperty = DependencyProperty.Register("FilesPathString", typeof(string), typeof(FileListSelector), new PropertyMetadata(null, OnFilesPathStringChanged));

        /// <summary>
        /// это свойство для постоянной работы биндинга на этот аттач с ListBox
        /// </summary>
        public List<string> FilePathList
        { 
            get{return (List<string>)GetValue(FilePathListProperty);}
            set{SetValue(FilePathListProperty, value);}
        }
       
        static void OnFilePathListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FileListSelector).OnFilePathListChanged(e);            
        }
        void OnFilePathListChanged(DependencyPropertyChangedEventArgs e)
        {
            // The list box always shows the current list instance. For example, setting
            // FilePathList to a.txt and b.txt shows both entries and sets FilesPathString to
            // "a.txt,b.txt". A null list gives a null string, and an empty list gives an empty
            // string.
            lstFileNames.ItemsSource = FilePathList;
            // The flag is raised around the string write so that OnFilesPathStringChanged does not
            // split the new string and replace the list just assigned with a copy of itself.
            isUpdatingFilePathList = true;
            if (FilePathList != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (string item in FilePathList)
                {
                    if (sb.Length > 0)
                        sb.Append(",");
                    sb.Append(item);
                }
                FilesPathString = sb.ToString();
            }
            else
                FilesPathString = null;
            isUpdatingFilePathList = false;
        }

        /// <summary>
        /// полный путь к файлу или нескольким файлам через запятую
        /// </summary>
        public string FilesPathString
        {
            get { return (string)GetValue(FilesPathStringProperty); }
            set { SetValue(FilesPathStringProperty, value); }
        }

        static void OnFilesPathStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as FileListSelector).OnFilesPathStringChanged(e);
        }
        void OnFilesPathStringChanged(DependencyPropertyChangedEventArgs e)
        {
            // Only strings set from outside are parsed. A null or empty string clears the list,
            // and any other string is split on every comma with no trimming, so "a.txt, b.txt"
            // yields "a.txt" and " b.txt". The new list then runs OnFilePathListChanged, which
            // updates the list box.
            if (!isUpdatingFilePathList)
            {
                string strPath = e.NewValue as string;
                if (string.IsNullOrEmpty(strPath))
                {
                    FilePathList = null;
                }
                else
                {
                    FilePathList = strPath.Split(',').ToList();
                }
            }
        }
        #endregion

        /// <summary>
        /// признак, что FilePathList сейчас обновляется по FilesPathString
        /// </summary>
        bool isUpdatingFilePathList = false;

        public FileListSelector()
        {
            InitializeComponent();
            // The styles are read from the static properties at construction, so replacing them
            // later affects only selectors created afterwards.
            btnSelectFolder.Style = SelectFolderButtonStyle;
            btnSelectFiles.Style = SelectFilesButtonStyle;
            btnClear.Style = ClearButtonStyle;
        }

        /// <summary>
        /// обработчик для кнопки открытия папки
        /// </summary>
        private void btnSelectFolder_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.FolderBrowserDialog { Description = ResStrings.SelectFolderForAddFilesDescription};

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Only files directly in the folder are taken, not files in its subfolders, and
                // the new list replaces any earlier selection instead of adding to it.
                if (!string.IsNullOrEmpty(dlg.SelectedPath))
                {
                    FilePathList = Directory.GetFiles(dlg.SelectedPath).ToList();
                    lstFileNames.ItemsSource = FilePathList;
                }
            }
        }
        /// <summary>
        /// обработчик для кнопки открытия файлов 
        /// </summary>
        private void btnSelectFiles_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.Multiselect = true;

            // ShowDialog returns null or false when the dialog is cancelled, which leaves the
            // current list unchanged. A confirmed choice replaces the list.
            bool? result = dlg.ShowDialog();

            if (result.HasValue && result.Value)
            {
                FilePathList = dlg.FileNames.ToList();            
                lstFileNames.ItemsSource = FilePathList;
            }
        }
        /// <summary>
        /// обработчик для кнопки очистки
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clearing goes through the string: the null string sets FilePathList to null, which
            // empties the list box.
            FilesPathString = null;
            
        }

        #region разметки кнопок
        public static Style SelectFolderButtonStyle { get; set; }
        public static Style SelectFilesButtonStyle { get; set; }
        public static Style ClearButtonStyle { get; set; }

        /// <summary>
        /// The static constructor runs before the first instance exists, so the instance
        /// constructor always finds these three styles. Each style only sets a content template
        /// that shows a fixed English caption in a TextBlock, so the button's own Content is not
        /// displayed.
        /// </summary>
        static FileListSelector()
        {
            var template = new FrameworkElementFactory(typeof(TextBlock));
            template.SetValue(TextBlock.TextProperty, "Select folder");
            var dt = new DataTemplate { VisualTree = template };
            var style = new Style(typeof(Button));
            style.Setters.Add(new Setter(ContentControl.ContentTemplateProperty, dt));

            SelectFolderButtonStyle = style;


            template = new FrameworkElementFactory(typeof(TextBlock));
            template.SetValue(TextBlock.TextProperty, "Select files");
            dt = new DataTemplate { VisualTree = template };
            style = new Style(typeof(Button));
            style.Setters.Add(new Setter(ContentControl.ContentTemplateProperty, dt));

            SelectFilesButtonStyle = style;


            template = new FrameworkElementFactory(typeof(TextBlock));
            template.SetValue(TextBlock.TextProperty, "Clear");
            dt = new DataTemplate { VisualTree = template };
            style = new Style(typeof(Button));
            style.Setters.Add(new Setter(ContentControl.ContentTemplateProperty, dt));

            ClearButtonStyle = style;
        }
        #endregion разметки кнопок
    }
}
