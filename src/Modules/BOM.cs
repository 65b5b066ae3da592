/*
 * Opens a new WindowBOM without blocking the caller; each call creates and shows a separate
 * window.
 */
using BIMLib.Windows;
using System.Windows;
using System.Windows.Controls;

namespace BIMLib.Modules
{
    public class BOM
    {
        public static void ShowBOMWindow()
        {
            WindowBOM windowBOM = new WindowBOM();
            windowBOM.Show();
        }
    }
}
