/*
 * Extension methods that let a container collapse, extend and restore sections of its grid, where
 * each section is a HideableGridSplitter on one row with its content on the row below. Removing a
 * section lifts both rows and their elements out of the grid into a Removed record, which is held
 * by a label in RestorationPanel. Clicking that label puts the section back, placed according to
 * the splitters' RowIndx order. Extending a section removes every other one, and extending it
 * again restores all removed sections. SetState drives these same steps to reach a requested
 * state.
 */
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;

namespace ControlLibrary.GridControls
{
    public static class WindowsStyleGrid
    {
        public static void OnCollapseButtonClick(this IWindowsStyleGridContainer me, object moveButton, HideableGridSplitter splitter)
        {
            var nm = ((FrameworkElement) moveButton).Name;
            // Buttons are told apart by name only: the down button removes the section, the up
            // button toggles it between extended and normal, and any other name does nothing.
            if (nm == "HorizontalMoveDownButton")
            {
                DoRemove(me, splitter);
            }
            else if (nm == "HorizontalMoveUpButton")
            {
                Extend(me, splitter);
            }

             
        }

        public static void SetState(this IWindowsStyleGridContainer me, HideableGridSplitter splitter, HideState state)
        {
            switch(state)
            {
                // Going from Extended back to Normal relies on Extend finding no other splitter in
                // the grid, which makes it restore every removed section. Asking for the state the
                // splitter already has does nothing.
                case HideState.Normal:
                    if (splitter.State == HideState.Removed)    // из состояния свернут в состояние нормальное
                        Restore(me, (ContentControl)splitter.Tag);
                    else if (splitter.State == HideState.Extended)      // из состояния расширен в состояние нормальное
                        Extend(me, splitter);
                    break;
                case HideState.Extended:
                    if (splitter.State == HideState.Normal)
                        Extend(me, splitter);
                    else if (splitter.State == HideState.Removed)
                    {
                        Restore(me, (ContentControl)splitter.Tag);
                        Extend(me, splitter);
                    }
                    break;
                case HideState.Removed:
                    if (splitter.State == HideState.Normal || splitter.State == HideState.Extended)
                        DoRemove(me, splitter);
                    break;
            }
           
        }

        static void Extend(this IWindowsStyleGridContainer me, HideableGridSplitter splitter)
        {
            var visibleSplitters = new List<HideableGridSplitter>();
            foreach (var child in me.TheGrid.Children)
            {
                var ex = child as HideableGridSplitter;
                // Every other splitter still in the grid counts here, whether it is named or not.
                if (ex != null && ex != splitter)
                {
                    visibleSplitters.Add(ex);
                }
            }
            if (visibleSplitters.Count > 0)
            {
                foreach (var ex in visibleSplitters)
                {
                    DoRemove(me, ex);
                }
                splitter.State = HideState.Extended;
            }
            else
            {
                // The splitter is already alone, so this branch undoes the extension by restoring
                // every label whose Tag holds a Removed record, including sections that were
                // removed one by one earlier.
                var removed = new List<ContentControl>();
                foreach (var child in me.RestorationPanel.Children)
                {
                    var lbl = child as ContentControl;
                    if (lbl != null && lbl.Tag is Removed) removed.Add(lbl);
                }
                foreach (var item in removed)
                {
                    Restore(me, item);
                }
                splitter.State = HideState.Normal;
            }
        }

        static void DoRemove(this IWindowsStyleGridContainer me, HideableGridSplitter splitter)
        {
            // Worked example: with splitters at rows 0, 2 and 4 and content at rows 1, 3 and 5,
            // removing the row-2 splitter takes the row-3 child as content, moves rows 4 and 5 to
            // 2 and 3, and drops both row definitions.
            var splitterIndx = (int)splitter.GetValue(Grid.RowProperty);
            var contentIndx = splitterIndx + 1;

            var removed = new Removed
            {
                Splitter = splitter,
                SplitterRow = me.TheGrid.RowDefinitions[splitterIndx],
                ContentRow = me.TheGrid.RowDefinitions[contentIndx],
                SplitterIndx = splitter.RowIndx,
                Name = splitter.SplitterCaptionString
            };


            foreach (UIElement child in me.TheGrid.Children)
            {
                var rIndex = (int)child.GetValue(Grid.RowProperty);
                if (rIndex == contentIndx)
                {
                    removed.Content = child;
                }
                else if (rIndex > contentIndx)
                {
                    child.SetValue(Grid.RowProperty, rIndex - 2);
                }
            }

            // The label copies the splitter's caption and background. Its Tag holds the Removed
            // record and the splitter's Tag holds the label, which is the chain that Restore and
            // WindowsGridSettings follow back.
            var hidden = new Label { Content = removed.Name, Background = splitter.Background };
            hidden.MouseLeftButtonUp += me.Restore_Click;
            me.RestorationPanel.Children.Add(hidden);
            hidden.Tag = removed;
            splitter.Tag = hidden;

            splitter.State = HideState.Removed;

            // Row definitions and elements are taken out only after the renumbering loop, because
            // that loop enumerates the grid's Children.
            me.TheGrid.RowDefinitions.Remove(removed.ContentRow);
            me.TheGrid.RowDefinitions.Remove(removed.SplitterRow);

            me.TheGrid.Children.Remove(removed.Splitter);
            me.TheGrid.Children.Remove(removed.Content);
        }

        static void Restore(this IWindowsStyleGridContainer me, FrameworkElement hidden)
        {
            var removed = (Removed)hidden.Tag;
            var needIndx = 0;
            var rowIndx = 0;
            foreach (var o in me.TheGrid.Children)
            {
                var child = (UIElement)o;
                var splitter = child as HideableGridSplitter;
                if (splitter != null)
                {
                    // The insertion point is just after the content row of the present splitter
                    // with the largest RowIndx below the removed one's. If there is no such
                    // splitter, rowIndx stays 0 and the section goes back to the top. Example:
                    // with RowIndx 0 and 2 at rows 0 and 2, restoring RowIndx 1 gives rowIndx 2.
                    if (removed.SplitterIndx > splitter.RowIndx)
                    {
                        if (needIndx <= splitter.RowIndx)
                        {
                            needIndx = splitter.RowIndx;
                            int splitterRowIndx = (int) child.GetValue(Grid.RowProperty);
                            rowIndx = splitterRowIndx + 2;
                        }
                    }
                }
            }

            // Inserting the content row first and then the splitter row at the same index leaves
            // the splitter row above its content row.
            me.TheGrid.RowDefinitions.Insert(rowIndx, removed.ContentRow);
            me.TheGrid.RowDefinitions.Insert(rowIndx, removed.SplitterRow);

            foreach (var o in me.TheGrid.Children)
            {
                var child = (UIElement)o;
                var indx = (int)child.GetValue(Grid.RowProperty);
                // Children are shifted down two rows before the restored pair is added, so the
                // pair itself is not shifted. In the example, the elements at rows 2 and 3 move to
                // rows 4 and 5.
                if (indx >= rowIndx)
                {
                    child.SetValue(Grid.RowProperty, indx + 2);
                }
            }

            me.TheGrid.Children.Add(removed.Splitter);
            me.TheGrid.Children.Add(removed.Content);
            removed.Splitter.SetValue(Grid.RowProperty, rowIndx);
            removed.Content.SetValue(Grid.RowProperty, rowIndx + 1);

            hidden.Tag = null;
            removed.Splitter.Tag = null;
            me.RestorationPanel.Children.Remove(hidden);

            removed.Splitter.State = HideState.Normal;
        }

        /// <summary>
        /// Serves as the label's MouseLeftButtonUp handler, bound to the container as a method
        /// group. The sender is the clicked label.
        /// </summary>
        static void Restore_Click(this IWindowsStyleGridContainer me, object sender, RoutedEventArgs e)
        {
            Restore(me, (ContentControl)sender);
        }
    }
}
