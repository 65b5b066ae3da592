/*
 * Holds one library entry for display in an Xceed WPF Toolkit property grid, where attributes
 * decide each row. Display supplies the caption and tooltip, Category groups rows, and ReadOnly
 * rows are shown but cannot be edited.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace BIMLib.Models
{
    /// <summary>
    /// CategoryOrder ranks the named category first among the grid's groups.
    /// </summary>
    [CategoryOrder("基本信息", 1)]
    public class LibraryModel
    {
        /// <summary>
        /// Browsable(false) keeps Id, ClassID, Image and StyleType out of the property grid.
        /// </summary>
        [Browsable(false)]
        [Key]
        public string Id { get; set; }

        [Browsable(false)]
        public string ClassID { get; set; }

        [Category("基本设置")]
        [Display(Name = "名称", Description = "用于对象名称.")]
        public string Name { get; set; }

        [Category("基本设置")]
        [Display(Name = "说明", Description = "用于对象说明.")]
        public string Description { get; set; }

        /// <summary>
        /// Has no Category attribute, unlike Name and Description.
        /// </summary>
        [Display(Name = "文件名", Description = "文件名.")]
        [ReadOnly(true)]
        public string FileName { get; set; }

        [Display(Name = "对象名", Description = "对象名.")]
        [ReadOnly(true)]
        public string ObjectName { get; set; }

        /// <summary>
        /// Nothing here sets it, so it stays null until a caller assigns it.
        /// </summary>
        [Browsable(false)]
        public byte[] Image { get; set; }

        [Browsable(false)]
        public int StyleType { get; set; }

    }
}
