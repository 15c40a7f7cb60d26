/*
 * A palette window whose swatch handlers each report one fixed color string through
 * SelectColorAction, while leaving the grid reports an empty string. The window keeps no selection
 * of its own, so the owner of the callback decides what each value means.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JCDoodlePlugin
{
    /// <summary>
    /// Interaction logic for ColorSet.xaml
    /// </summary>
    internal partial class ColorSet : Window
    {
        /// <summary>
        /// Set by the owner; while it is null, swatch clicks and the grid leave have no effect.
        /// </summary>
        internal Action<string> SelectColorAction;
        internal ColorSet()
        {
            InitializeComponent();
        }

        private void color1_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Setcolor("#ff0000");
        }

        private void color2_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Setcolor("#f44336");
        }

        private void color3_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Setcolor("#ffeb3b");
        }

        private void color4_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Setcolor("#9bc042");
        }

        private void color5_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Setcolor("#3883f6");
        }

        private void color6_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Setcolor("#822ae6");
        }

        private void color7_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Setcolor("#e83692");
        }

        private void color8_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Setcolor("#efa8a7");
        }

        private void color9_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Setcolor("#9ebdd3");
        }

        private void color10_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Setcolor("#000000");
        }

        /// <summary>
        /// Every swatch handler goes through here, so this one null check covers all of them.
        /// </summary>
        private void Setcolor(string color)
        {
            SelectColorAction?.Invoke(color);
        }

        private void Grid_MouseLeave(object sender, MouseEventArgs e)
        {
            // An empty string rather than a color is passed when the pointer leaves the grid, so
            // the receiver must tell it apart from a hex value.
            Setcolor("");
        }
    }
}
