/*
 * A property-grid dialog for editing a LayoutModel. If the model already has a FloorID, that
 * field's editor is disabled once the window loads. OK runs the static CheckLayoutEventHander
 * validator through Exit, closing only when it returns null and otherwise showing the returned
 * message while staying open. Cancel closes without validation.
 */
using BIMLib.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace BIMLib.Windows
{
    /// <summary>
    /// WindowLayout.xaml 的交互逻辑
    /// </summary>
    public partial class WindowLayout : WinBase
    {
        public string Result { get; set; }
        public static event CheckLayoutEventHander CheckLayoutEventHander;
        public WindowLayout(LayoutModel layoutModel)
        {

            this.Guid = new Guid("daab2e9e-5c52-4c5b-b28d-d28c7fe34b82");
            InitializeComponent();
            this.DataContext = layoutModel;
            this.Loaded += new RoutedEventHandler(WindowLayout_Loaded);
            this.Result = "cancel";
        }

        private void WindowLayout_Loaded(object sender, RoutedEventArgs e)
        {
            // The grid's DataContext must resolve to the LayoutModel given to the constructor, or
            // the cast yields null.
            if (!String.IsNullOrEmpty((this._propertyGrid.DataContext as LayoutModel).FloorID))
            {
                foreach (PropertyItem item in this._propertyGrid.Properties)
                {
                    if (item.PropertyName == "FloorID")
                    {
                        item.Editor.IsEnabled = false;
                    }
                }
            }
            
        }
        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            Result = "ok";
            Exit();
        }


        /// <summary>
        /// Only the "ok" path is validated. On failure Result goes back to "cancel", so a later
        /// close by other means still reports cancel.
        /// </summary>
        private void Exit()
        {
            if(Result=="ok")
            {
                string result = null;
                if (CheckLayoutEventHander != null)
                {
                    result = CheckLayoutEventHander(this.DataContext as LayoutModel);
                }

                if (result == null)
                {
                    Close();
                }
                else
                {
                    Result = "cancel";
                    MessageBox.Show(result, "错误提示", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                Close();
            }
            
        }
        private void ButtonCanel_Click(object sender, RoutedEventArgs e)
        {
            Result = "cancel";
            Exit();
        }
    }
}
