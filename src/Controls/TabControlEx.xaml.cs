/*
 * User control wrapping a TabControl, to which callers add titled pages through AddItem.
 */
using BIMLib.Common;
using BIMLib.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace BIMLib.Controls
{
    /// <summary>
    /// TabControlEx.xaml 的交互逻辑
    /// </summary>
    public partial class TabControlEx : UserControl
    {
        public TabControlEx()
        {
            InitializeComponent();
            this.Loaded += TabControlEx_Loaded;
        }

        private void TabControlEx_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = PresentationSource.FromVisual(tabControl) as System.Windows.Interop.HwndSource;
            var controlhwnd = PresentationSource.FromVisual(tabControl.Items[0] as Control) as System.Windows.Interop.HwndSource;
        }

        /// <summary>
        /// Wraps the control in a new TabItem styled from this control's TabItemStyle resource and
        /// returns the index ItemCollection.Add gives it, so the first call returns 0 and the
        /// second returns 1.
        /// </summary>
        public int AddItem(string title, Control control)
        {
            var items = tabControl.Items;
            var ti = new TabItem();
            ti.Style = this.Resources["TabItemStyle"] as Style;
            ti.Header = title;
            ti.Content = control;
            return items.Add(ti);
        }
    }
}
