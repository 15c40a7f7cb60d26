/*
 * Thickness popup whose slider starts at the given value. It reports the slider value to
 * MouseLeaveAction each time the pointer leaves its grid, and it signals its closing through
 * ClosedAction.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace JCDoodlePlugin
{
    /// <summary>
    /// FontSizeSet.xaml 的交互逻辑
    /// </summary>
    internal partial class FontSizeSet : Window
    {
        /// <summary>
        /// Both callbacks are optional, and each is checked for null before it is called.
        /// </summary>
        internal Action<double> MouseLeaveAction;
        internal Action ClosedAction;

        internal FontSizeSet(double sliderValue)
        {
            InitializeComponent();
            slider.Value = sliderValue;

            this.Closed += (object s, EventArgs e) =>
            {
                if (ClosedAction != null) ClosedAction();
            };
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.MouseLeaveAction != null)
            {
                this.MouseLeaveAction(slider.Value);
            }
        }
    }
}
