/*
 * Holds a project's settings. Title and Description carry Display captions for a property grid,
 * and Browsable(false) hides every other property from it.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace BIMLib.Models
{
    public class ProjectModel
    {
        /// <summary>
        /// 项目名称
        /// </summary>
        [Display(Name = "项目名称", Description = "项目名称.")]
        public string Title { get; set; }

        /// <summary>
        /// 项目描述
        /// </summary>
        [Display(Name = "项目描述", Description = "项目描述.")]
        public string Description { get; set; }

        /// <summary>
        /// 图纸默认高度
        /// </summary>
        [Browsable(false)]
        public int DefaultHeight { get; set; }

        /// <summary>
        /// 图纸预生产布局名
        /// </summary>
        [Browsable(false)]
        public string DefaultPageName { get; set; }

        [Browsable(false)]
        public string RefFloorID { get; set; }

        [Browsable(false)]
        public string RefFileName { get; set; }

        [Browsable(false)]
        public long RefBlockId { get; set; }

        /// <summary>
        /// This flag and ShowFloorRef start false unless a caller sets them.
        /// </summary>
        [Browsable(false)]
        public bool ReplaceFloorRef { get; set; } = false;

        [Browsable(false)]
        public bool ShowFloorRef { get; set; } = false;

		[Browsable(false)]
		public string LastSelectObjectName { get; set; }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Every property is a string or a value type, so
        /// editing the copy leaves the source unchanged.
        /// </summary>
        public ProjectModel Clone() => this.MemberwiseClone() as ProjectModel;

	}
}
