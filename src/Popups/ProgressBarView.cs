/*
 * Builds, in code, a panel 300 wide with a wrapping description above an 18-high progress bar. The
 * constructor sets the range and the starting point, and the properties then move the bar, change
 * its end or change the text while it shows.
 */
using System.Windows;
using System.Windows.Controls;

namespace ControlLibrary.Ribbon
{
    /// <summary>
    /// One bar of the ProgressBarDialog: its description over a progress bar that is either
    /// indeterminate or runs from startValue to maxValue.
    /// </summary>
    public class ProgressBarView : UserControl
    {
        private readonly TextBlock descriptionText = new TextBlock { Margin = new Thickness(0, 0, 0, 4), TextWrapping = TextWrapping.Wrap };
        private readonly ProgressBar progressBar = new ProgressBar { Height = 18 };

        public ProgressBarView(bool isIndeterminate, string description, double startValue, double maxValue)
        {
            progressBar.IsIndeterminate = isIndeterminate;
            // Minimum and Value both start at startValue, so a bar made with startValue 20 and
            // maxValue 100 begins empty and is full at 100.
            progressBar.Minimum = startValue;
            progressBar.Maximum = maxValue;
            progressBar.Value = startValue;
            descriptionText.Text = description;

            var panel = new StackPanel { Margin = new Thickness(10), Width = 300 };
            panel.Children.Add(descriptionText);
            panel.Children.Add(progressBar);
            Content = panel;
        }

        public double Value
        {
            get { return progressBar.Value; }
            set { progressBar.Value = value; }
        }

        public double MaxValue
        {
            get { return progressBar.Maximum; }
            set { progressBar.Maximum = value; }
        }

        public string Description
        {
            get { return descriptionText.Text; }
            set { descriptionText.Text = value; }
        }
    }
}
