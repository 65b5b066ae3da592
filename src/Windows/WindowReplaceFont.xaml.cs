/*
 * Asks the user to pick a substitute for a font that a text style is missing. The constructor
 * decides from bigFontName whether the missing font is a big font. The Loaded handler then enables
 * only the matching list and preselects its first entry. OK stores the chosen name in
 * Document.m_replaceFontName and sets DialogResult to true.
 */
using BIMLib.Modules;
using System.Windows;
using System.Windows.Controls;

namespace BIMLib.Windows
{
    public partial class WindowReplaceFont : WinBase
    {
        string m_styleName;
        string m_fontName;
        bool m_isBigFont;
        /// <summary>
        /// Any bigFontName other than the empty string, null included, selects big-font mode, and
        /// m_fontName then holds the big font name shown in the label.
        /// </summary>
        public WindowReplaceFont(string[] xFonts, string[] bFonts, string styleName, string fontName, string bigFontName)
        {
            InitializeComponent();

            m_styleName = styleName;
            if (bigFontName != "")
            {
                m_isBigFont = true;
                m_fontName = bigFontName;
            }
            else
            {
                m_isBigFont = false;
                m_fontName = fontName;
            }

            ListboxXFont.ItemsSource = xFonts;
            ListboxBFont.ItemsSource = bFonts;
        }

        private void WinBase_Loaded(object sender, RoutedEventArgs e)
        {
            Title = "指定字体给样式" + m_styleName;
            LabelFont.Content = "未找到字体:" + m_fontName;

            if (m_isBigFont)
            {
                ListboxXFont.IsEnabled = false;
                ListboxBFont.SelectedIndex = 0;
                ListboxBFont.Focus();
            }
            else
            {
                ListboxBFont.IsEnabled = false;
                ListboxXFont.SelectedIndex = 0;
                ListboxXFont.Focus();
            }
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult can only be set when the window was opened with ShowDialog. The chosen
            // name is left in the static Document.m_replaceFontName for the caller. Without a
            // chosen font, OK does nothing.
            if ((m_isBigFont ? ListboxBFont : ListboxXFont).SelectedItem == null) return;
            DialogResult = true;
            if (m_isBigFont)
            {
                Document.m_replaceFontName = ListboxBFont.SelectedItem.ToString();
            }
            else
            {
                Document.m_replaceFontName = ListboxXFont.SelectedItem.ToString();
            }
            Close();
        }

        /// <summary>
        /// Cancel leaves Document.m_replaceFontName unchanged, and like OK it needs the window to
        /// have been opened with ShowDialog.
        /// </summary>
        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
