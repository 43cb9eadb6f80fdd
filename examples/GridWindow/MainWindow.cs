/*
 * Places a VALMEMEXGridControl showing two anonymous rows beside a VALMEMEXSpreadsheetControl in a
 * two-column UniformGrid, and runs that window as the application's main window.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using DevExpressWrapper;

namespace GridWindow
{
    /// <summary>
    /// One window holding the wrapped grid beside the wrapped spreadsheet.
    /// </summary>
    public class MainWindow : Window
    {
        public MainWindow()
        {
            Title = "GridWindow";
            var panel = new UniformGrid { Columns = 2 };
            panel.Children.Add(new VALMEMEXGridControl { ItemsSource = new[] { new { Name = "first", Value = 1 }, new { Name = "second", Value = 2 } } });
            panel.Children.Add(new VALMEMEXSpreadsheetControl());
            Content = panel;
        }

        /// <summary>
        /// WPF needs a single-threaded apartment thread to create and run its windows.
        /// </summary>
        [STAThread]
        public static void Main() => new Application().Run(new MainWindow());
    }
}
