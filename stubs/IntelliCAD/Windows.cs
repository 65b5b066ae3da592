// 替身：代替 CAD 主程序的停靠面板。一个普通的 WPF 窗口，每个控件一个选项卡。
using System;
using System.Windows;
using System.Windows.Controls;

namespace IntelliCAD.Windows
{
    [Flags]
    public enum PaletteSetStyles
    {
        ShowPropertiesMenu = 1,
        ShowCloseButton = 2
    }

    public enum DockSides
    {
        None,
        Left,
        Right
    }

    public class PaletteSet : Window
    {
        private readonly TabControl _tabs = new TabControl();

        public PaletteSet(string name, Guid id)
        {
            Title = name;
            Content = _tabs;
            // 关闭时只隐藏，可再显示
            Closing += (s, e) =>
            {
                e.Cancel = true;
                Hide();
            };
        }

        public new PaletteSetStyles Style { get; set; }

        /// <summary>
        /// Only stored here, so the window never docks, whereas the IntelliCAD palette set docks to
        /// the chosen side.
        /// </summary>
        public DockSides Dock { get; set; }

        public System.Drawing.Size MinimumSize
        {
            get => new System.Drawing.Size((int)MinWidth, (int)MinHeight);
            set
            {
                MinWidth = value.Width;
                MinHeight = value.Height;
            }
        }

        public bool Visible
        {
            get => IsVisible;
            set
            {
                if (value) Show();
                else Hide();
            }
        }

        /// <summary>
        /// 控件放在选项卡中的 Canvas 上
        /// </summary>
        public void AddVisual(string name, Control control)
        {
            var canvas = new Canvas();
            canvas.Children.Add(control);
            _tabs.Items.Add(new TabItem { Header = name, Content = canvas });
        }

        public void Activate(int index) => _tabs.SelectedIndex = index;
    }
}
