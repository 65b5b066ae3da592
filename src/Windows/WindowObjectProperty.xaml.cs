/*
 * Shows a LibraryModel in a property grid and sets Result to "ok" only when OK is pressed; Cancel,
 * or closing the window any other way, leaves the "cancel" set in the constructor.
 */
using BIMLib.Modules;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BIMLib.Windows
{
    public partial class WindowObjectProperty : WinBase
    {
        public string Result { get; set; }
        public WindowObjectProperty(Models.LibraryModel libObject)
        {
            Guid = new Guid("40C659DA-8A80-4CCD-B9BE-8B7A572E1431"); //定义窗体ID，一定要加这句，要不窗体关闭、显示有问题。

            InitializeComponent();
            _propertyGrid.DataContext = libObject;
            Result = "cancel";
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            Result = "ok";            
            this.Close();
        }

        private void ButtonCanel_Click(object sender, RoutedEventArgs e)
        {
            Result = "cancel";
            this.Close();
        }
    }
}
