/*
 * Launches companion executables from subfolders of the application's base directory; if the file
 * is missing it shows a message box and returns without starting anything.
 */
using System;
using System.IO;
using System.Windows;

namespace BIMLib.Common
{
    /// <summary>
    /// 应用操作帮助类
    /// </summary>
    public static class AppHelper
    {
        /// <summary>
        /// 启动3D
        /// </summary>
        public static void Run3D()
        {
            var path = AppDomain.CurrentDomain.BaseDirectory + "CYSATIX3D\\" + "CYSATIX3D.exe";
            if (!File.Exists(path))
            {
                MessageBox.Show("CYSATIX3D 没有安装！", "提示");
                return;
            }
            // Disposing the Process object only releases its handle; the started program keeps
            // running after this method returns.
            using var process = new System.Diagnostics.Process();
            process.StartInfo.FileName = path;
            process.Start();
        }

        /// <summary>
        /// 运行平台
        /// </summary>
        public static void RunPlatform()
        {
            // Same check-then-start steps as Run3D, for the platform client in its own subfolder.
            var path= AppDomain.CurrentDomain.BaseDirectory + "ALDBIMClient\\" + "ALDBIM.exe";
            if (!File.Exists(path))
            {
                MessageBox.Show("星桥平台客户端没有安装！","提示");
                return;
            }
            using var process = new System.Diagnostics.Process();
            process.StartInfo.FileName = path;
            process.Start();
        }
    }
}
