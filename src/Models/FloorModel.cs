/*
 * Describes a floor for the property grid: Title is shown under 基本信息, Elevation and Height under
 * 基本设置, and Id is hidden. Opt-in serialization writes only Elevation and Height, so Title and Id
 * are not part of the JSON.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace BIMLib.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    [CategoryOrder("基本信息", 1)]
    [CategoryOrder("基本设置", 2)]
    public class FloorModel
    {
        [Category("基本信息")]
        [System.ComponentModel.DataAnnotations.Display(Name = "楼层名称", Description = "楼层名称用于楼层标识.")]
        public string Title { get; set; }

        [System.ComponentModel.Browsable(false)]
        public string Id { get; set; }
        [Category("基本设置")]
        [System.ComponentModel.DataAnnotations.Display(Name = "默认标高", Description = "设置建筑对象默认标高.")]
        [JsonProperty]
        public int Elevation { get; set; }
        [Category("基本设置")]
        [System.ComponentModel.DataAnnotations.Display(Name = "楼层高度", Description = "设置楼层高度.")]
        [JsonProperty]
        public int Height { get; set; }
    }
}
