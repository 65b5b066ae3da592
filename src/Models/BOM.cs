using System;
using Teigha.DatabaseServices;

namespace BIMLib.Models
{
    /// <summary>
    /// One bill-of-materials row tied to a drawing object through its ObjectId.
    /// </summary>
    public class BOM
    {
        public ObjectId ObjectId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string ClassName { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// ID
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 宽度
        /// </summary>
        public int Width { get; set; }
        /// <summary>
        /// 高度
        /// </summary>
        public int Height { get; set; }
        /// <summary>
        /// 厚度
        /// </summary>
        public int Thickness { get; set; }
        /// <summary>
        /// 面积
        /// </summary>
        public int Area { get; set; }

    }
}
