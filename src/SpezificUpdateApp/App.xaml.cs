/*
 * Entry point: runs the WPF application on an STA thread, showing MainWindow.
 */
using System;
using System.Windows;

namespace SpezificUpdateApp
{
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run(new MainWindow());
        }
    }

}
