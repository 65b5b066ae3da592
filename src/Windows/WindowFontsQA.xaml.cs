/*
 * Asks what to do about missing font files, showing the count passed to the constructor once
 * loaded, and reports the choice through DialogResult: true for replace, false for cancel.
 */
using System.Windows;
using System.Windows.Controls;

namespace BIMLib.Windows
{
    /// <summary>
    /// WindowFontsQA.xaml 的交互逻辑
    /// </summary>
    public partial class WindowFontsQA : WinBase
    {
        int m_files = 0;
        public WindowFontsQA(int files)
        {
            m_files = files;
            InitializeComponent();
        }

        private void WinBase_Loaded(object sender, RoutedEventArgs e)
        {
            this.LabelInfo.Content = "缺少 " + m_files.ToString() + " 个字体文件,希望执行什么操作?";
        }

        private void ButtonReplace_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult is only allowed when the window was opened with ShowDialog.
            DialogResult = true;
            this.Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
