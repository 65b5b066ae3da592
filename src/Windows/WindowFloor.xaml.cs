/*
 * A property-grid dialog for editing a FloorModel. OK passes the model to the static
 * CheckFloorEventHander validator and closes with Result "ok" only when that returns null;
 * otherwise the returned text is shown as an error and the dialog stays open. Result starts as
 * "cancel", so closing any other way reports cancel.
 */
using BIMLib.Models;
using System;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace BIMLib.Windows
{
    /// <summary>
    /// WindowFloor.xaml 的交互逻辑
    /// </summary>
    public partial class WindowFloor : WinBase
    {
        /// <summary>
        /// Static, so one validator serves every instance; with several subscribers only the last
        /// one's return value is used.
        /// </summary>
        public static event CheckFloorEventHander CheckFloorEventHander;
        public string Result { get; set; }
        public WindowFloor(FloorModel floor)
        {
            
            this.Guid = new Guid("9d10a118-9268-454a-b644-900ab451a685");
            InitializeComponent();
            // A non-empty Title marks an existing floor, so the caption switches to the edit
            // wording.
            if (!String.IsNullOrEmpty(floor.Title)) {
                this.Title = "编辑楼层";
            }
            
            this._propertyGrid.DataContext = floor;

            this.Result = "cancel";
            this.Loaded += new RoutedEventHandler(WindowFloor_Loaded) ;
        }

        private void WindowFloor_Loaded(object sender, RoutedEventArgs e)
        {
        }
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            string result = null;
            if (CheckFloorEventHander!=null)
            {
                result = CheckFloorEventHander((this._propertyGrid.DataContext as FloorModel));
            }
            
            // With no subscriber, result stays null and the model is accepted unchecked.
            if (result == null)
            {
                Result = "ok";
                Close();
            }
            else
            {
                Result = "cancel";
                MessageBox.Show(result,"错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            
        }

        
        private void ButtonCanel_Click(object sender, RoutedEventArgs e)
        {
            Result = "cancel";
            Close();
        }
    }

    public class Test
    {
        public string Title { get; set; }
        public int Ts { get; set; }
    }
}
