/*
 * Shows a ProjectModel in a property grid and sets Result to "ok" only when OK is pressed; Cancel,
 * or closing the window any other way, leaves the "cancel" set in the constructor.
 */
using BIMLib.Modules;
using System;
using System.Windows;
using System.Windows.Controls;

namespace BIMLib.Windows
{
    public partial class WindowProjectSetup : WinBase
    {
        public string Result { get; set; }
        public WindowProjectSetup(Models.ProjectModel project)
        {
            Guid = new Guid("d1ef60a9-8ab8-4c78-b51b-ace1b1307f53"); //定义窗体ID，一定要加这句，要不窗体关闭、显示有问题。

            InitializeComponent();
            _propertyGrid.DataContext = project;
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
