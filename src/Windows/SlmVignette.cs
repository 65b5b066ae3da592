/*
 * Holds a name, a type string and a bitmap image as plain settable properties, with no logic.
 */
using System;
using System.Windows;

namespace BIMLib.Windows
{
    public class SlmVignette
    {
        public string Name { get; set; }
        public string Type { get; set; }

        public System.Windows.Media.Imaging.BitmapImage Image { get; set; }
    }
}
