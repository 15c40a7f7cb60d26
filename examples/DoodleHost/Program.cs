// Stands in for the conferencing program that loads the plug-in: it only shows the doodle overlay
// on a button click and destroys it when its own window closes.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DoodleHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Button showButton = new Button() { Content = "涂鸦", Margin = new Thickness(20) };
            showButton.Click += (object s, RoutedEventArgs e) => JCDoodlePlugin.Entrance.Show();

            Window window = new Window() { Title = "DoodleHost", Width = 240, Height = 120, Content = showButton };
            window.Closing += (object s, System.ComponentModel.CancelEventArgs e) => JCDoodlePlugin.Entrance.Destroy();

            new Application().Run(window);
        }
    }
}
