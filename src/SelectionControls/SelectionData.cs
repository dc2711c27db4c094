using System.Collections;

namespace ControlLibrary.SelectionControls
{
    /// <summary>
    /// The items about to be selected or deselected in a MultiSelectionFullView; setting Handled
    /// cancels the move.
    /// </summary>
    public class SelectionData
    {
        public SelectionData(ICollection items)
        {
            Items = items;
        }

        public ICollection Items { get; private set; }

        public bool Handled { get; set; }
    }
}
