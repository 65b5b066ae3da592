using System.IO;

namespace BIMLib.Common
{
    /// <summary>
    /// 文件操作帮助类
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// 复制文件，覆盖已有的文件
        /// </summary>
        public static void CopyFile(string source, string target)
        {
            File.Copy(source, target, true);
        }
    }
}
