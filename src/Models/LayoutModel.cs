/*
 * Describes a drawing sheet for the property grid, where the page size and the floor are picked
 * from lists filled from the static PageList and FloorList. Opt-in serialization writes only
 * LayoutId, PageName and FloorID; Title, Desc and Id stay out of the JSON. Both static lists must
 * be set before the grid asks for values, because the item sources iterate them directly.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace BIMLib.Models
{
    [JsonObject(MemberSerialization.OptIn)]
    [CategoryOrder("基本信息", 1)]
    [CategoryOrder("基本设置", 2)]
    public class LayoutModel
    {
        [Category("基本信息")]
        [Display(Name = "图纸名称", Description = "图纸名称.")]
        public string Title { get; set; }
        [Category("基本信息")]
        [Display(Name = "图纸说明", Description = "图纸说明.")]
        public string Desc { get; set; }
        [Browsable(false)]
        public string Id { get; set; }

        [Browsable(false)]
        [JsonProperty]
        public long LayoutId { get; set; }
        [Category("基本设置")]
        [Display(Name = "图纸大小", Description = "设置图纸大小.")]
        [ItemsSource(typeof(PageItemsSource))]
        [JsonProperty]
        public string PageName { get; set; }
        [Category("基本设置")]
        [Display(Name = "所属楼层", Description = "设置图纸所属楼层.")]
        [ItemsSource(typeof(FloorItemsSource))]
        [JsonProperty]
        public string FloorID { get; set; }

        public LayoutModel Clone()
        {
            // MemberwiseClone copies each property value. All of them are strings or a long, so
            // editing the copy leaves the original unchanged.
            return this.MemberwiseClone() as LayoutModel;
        }
        public static ObservableCollection<KeyValuePair<string, string>> FloorList { get; set; }
        public static List<string> PageList { get; set; }

        public class FloorItemsSource : IItemsSource
        {
            public ItemCollection GetValues()
            {
                ItemCollection cl = new ItemCollection();
                foreach (var item in FloorList)
                {
                    // FloorList pairs each floor's title (Key) with its Id (Value); the floor shows
                    // its title and stores its Id, so FloorID holds the floor Id.
                    cl.Add(item.Value, item.Key);
                }
                return cl;
            }
        }

        public class PageItemsSource : IItemsSource
        {
            public ItemCollection GetValues()
            {
                ItemCollection cl = new ItemCollection();
                // Each page name serves as both the stored value and the displayed text.
                foreach (var item in PageList)
                {
                    cl.Add(item);
                }
                return cl;
            }
        }
    }
}
