using System.Collections.ObjectModel;

namespace ControlLibrary.ChartControls.Primitives
{
    /// <summary>
    /// The elements a QuattroChart draws.
    /// </summary>
    public class ChartPrimitivesCollection : ObservableCollection<ChartPrimitive>
    {
    }
}
