namespace BIMLib.Common.Sys
{
    /// <summary>
    /// 系统帮助类
    /// </summary>
    public static class SysHelper
    {
        /// <summary>
        /// 注册表 Software\ 下保存各配置对话框位置和大小的键
        /// </summary>
        public const string KEY_ALDBIM_Profiles = "ALDBIM\\Profiles";
    }
}
