/*
 * Shows a modal list picker and returns the item the user chose, or default(TItemType) if they
 * cancel. A static Show builds a private instance, copies the items into an ObservableCollection,
 * can preselect an item, and opens it through PopupDialog with ShowDialog. That call blocks, so
 * SelectedItem is read only after the window closes. Return or ApplyCommand close it as accepted
 * and Escape as cancelled. OnRequestClose reads isSuccess, so EndEdit must set it before running
 * CloseCommand.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using ControlLibrary.Popups;
using Utilities.MVVM;
using System.Windows.Input;

namespace ControlLibrary.Popups.EditBoxes
{
    public class SelectFromListEditBox<TItemType> : MultiViewWorkspace<SelectFromListEditBoxView>
    {
        /// <summary>
        /// Starts false, so any close that does not go through EndEdit(true) makes OnRequestClose
        /// clear the selection.
        /// </summary>
        private bool isSuccess = false;
        /// <summary>
        /// Starts as an empty delegate, so it can be invoked without a null check.
        /// </summary>
        private EventHandler textEntered = delegate { };

        /// <summary>
        /// Private, so instances come only from the static Show overloads.
        /// </summary>
        private SelectFromListEditBox()            
        {
        }

        /// <summary>
        /// отображает поле выбора
        /// </summary>
        /// <param name="title">заголовок</param>
        /// <returns>выбранный элемент</returns>
        public static TItemType Show(string title, string description, IEnumerable<TItemType> items, string displayMember)
        {
            var editBox = new SelectFromListEditBox<TItemType>() { Description = description, DisplayMember = displayMember };
            editBox.Items = new ObservableCollection<TItemType>(items);
            editBox.Show(title);
            return editBox.SelectedItem;
        }


        /// <summary>
        /// отображает поле выбора
        /// </summary>
        /// <param name="title">заголовок</param>
        /// <returns>выбранный элемент</returns>
        public static TItemType Show(string title, string description, IEnumerable<TItemType> items, string displayMember, TItemType selectedItem)
        {
            var editBox = new SelectFromListEditBox<TItemType>() { Description = description, DisplayMember = displayMember };
            editBox.Items = new ObservableCollection<TItemType>(items);
            // If the user then cancels, this preselection is still replaced with
            // default(TItemType).
            editBox.SelectedItem = selectedItem;            
            editBox.Show(title);
            return editBox.SelectedItem;
        }

        /// <summary>
        /// Opens the dialog with no owner window.
        /// </summary>
        public void Show(string title)
        {
            Show(title, null);
        }

        /// <summary>
        /// отображает поле выбора
        /// </summary>
        /// <param name="title">заголовок</param>
        public void Show(string title, Window parent)
        {
            var dialog = PopupDialog.Create(this);
            dialog.Title = title;
            dialog.MinWidth = 300;
            dialog.SizeToContent = SizeToContent.WidthAndHeight;
            dialog.ResizeMode = ResizeMode.NoResize;
            dialog.HorizontalAlignment = HorizontalAlignment.Center;
            dialog.VerticalAlignment = VerticalAlignment.Center;

            dialog.Owner = parent;

            dialog.ShowDialog();
        }        
        

        public string Description { get; private set; }
        public ObservableCollection<TItemType> Items { get; private set; }        
        public TItemType SelectedItem { get; set; }
        public string DisplayMember { get; private set;}


        #region Event


        public event EventHandler TextEntered
        {
            add { textEntered += value; }
            remove { textEntered -= value; }
        }

        #endregion

        #region commands
        public RelayCommand<KeyEventArgs> KeyDownCommand
        {
            // Each read of the property returns a new command.
            get { return new RelayCommand<KeyEventArgs>(KeyDown); }
        }


        public ObjectRelayCommand ApplyCommand
        {
            // Can execute only while SelectedItem is not null.
            get { return new ObjectRelayCommand(_ => EndEdit(true), _ => SelectedItem != null); }
        }

        #endregion

        protected override void OnRequestClose()
        {
            // For a reference type TItemType this sets null, which is what the static Show returns
            // on cancel.
            if (!isSuccess) SelectedItem = default(TItemType);
            base.OnRequestClose();
        }

        private void KeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape && CloseCommand != null)
            {
                EndEdit(false);
            }
            // Unlike ApplyCommand, Return does not check SelectedItem, so it can close as accepted
            // with nothing selected.
            if (e.Key == Key.Return && CloseCommand != null)
            {
                EndEdit(true);
            }
        }


        private void EndEdit(bool isSuccess)
        {
            this.isSuccess = isSuccess;
            CloseCommand.Execute(null);
        }
    }
}
