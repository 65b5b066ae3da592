/*
 * Shows WPF windows as modal dialogs owned by the CAD application's top-level window, found by
 * class name. ShowDialog also restores each window's bounds from the current user's registry and
 * hooks Win_Closing to write them back, so the next call reopens the window where it was left.
 */
using BIMLib.Common.Sys;
using BIMLib.Windows;
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace BIMLib.Common
{
    public static class DialogHelper
    {

        [DllImport("user32.dll")]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        /// <summary>
        /// 模态对话框，不保存窗体位置和大小
        /// </summary>
        /// <param name="win"></param>
        /// <returns></returns>
        public static bool? ShowDialogOther(WinBase win)
        {
            // FindWindow returns IntPtr.Zero when no window of that class exists, and the dialog
            // is then shown without an owner.
            var hwnd = FindWindow("IntelliCADPro8ApplicationWindow", null);
            WindowInteropHelper wih = new WindowInteropHelper(win);
            wih.Owner = hwnd;
            return win.ShowDialog();
        }
        /// <summary>
        /// 模态对话框
        /// </summary>
        /// <param name="win"></param>
        public static void ShowDialog(WinBase win)
        {
            if(win == null)
            {
                return;
            }
            var hwnd = FindWindow("IntelliCADPro8ApplicationWindow", null);
            WindowInteropHelper wih = new WindowInteropHelper(win);
            wih.Owner = hwnd;
            string profileName = IntelliCAD.ApplicationServices.Core.Application.GetSystemVariable("CPROFILE").ToString();
            // The key is separate for each CPROFILE value and each window Guid; OpenSubKey returns
            // null until Win_Closing has created the key.
            using var reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("Software\\" + SysHelper.KEY_ALDBIM_Profiles + "\\" + profileName + "\\Dialogs\\"+win.Guid.ToString());
            if (reg != null)
            {
                //还原保存的大小
                var ds = System.Windows.Rect.Parse(string.Format("{0}", reg.GetValue("Bounds")));
                // Bounds is a Rect string written by Win_Closing in Left,Top,Width,Height order:
                // "100,50,800,600" gives left 100, top 50, width 800, height 600. Manual startup
                // makes WPF use these values instead of centering the window.
                win.WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
                win.Top = ds.Top;
                win.Left = ds.Left;
                win.Height = ds.Height;
                win.Width = ds.Width;

            }
            else
            {
                //如果没有保存的位置和大小，则位置居中显示
                win.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            win.Closing += Win_Closing;
            win.ShowDialog();

        }


        private static void Win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var win = sender as WinBase;
            string profileName = IntelliCAD.ApplicationServices.Core.Application.GetSystemVariable("CPROFILE").ToString();
            // RestoreBounds is the normal-state rectangle, so a window closed while maximized
            // still saves its restored size and position.
            using var reg = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\" + SysHelper.KEY_ALDBIM_Profiles + "\\" + profileName + "\\Dialogs\\"+win.Guid.ToString());
            //保存窗体位置和大小
            reg.SetValue("Bounds", win.RestoreBounds);
        }
    }


}
