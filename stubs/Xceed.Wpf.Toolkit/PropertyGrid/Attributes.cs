// 替身：代替 Xceed WPF 工具包中属性表的特性，只有本项目调用的成员。
using System;
using System.Collections.ObjectModel;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Attributes
{
    /// <summary>
    /// 分类的显示顺序
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class CategoryOrderAttribute : Attribute
    {
        public CategoryOrderAttribute(string name, int order)
        {
            Name = name;
            Order = order;
        }

        public string Name { get; }

        public int Order { get; }
    }

    /// <summary>
    /// 属性下拉列表的来源
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ItemsSourceAttribute : Attribute
    {
        public ItemsSourceAttribute(Type type)
        {
            Type = type;
        }

        public Type Type { get; }
    }

    public interface IItemsSource
    {
        ItemCollection GetValues();
    }

    /// <summary>
    /// 下拉项：Value 写入属性，DisplayName 显示在列表中
    /// </summary>
    public class Item
    {
        public object Value { get; set; }

        public string DisplayName { get; set; }
    }

    public class ItemCollection : ObservableCollection<Item>
    {
        public void Add(object value)
        {
            Add(value, value?.ToString());
        }

        public void Add(object value, string displayName)
        {
            Add(new Item { Value = value, DisplayName = displayName });
        }
    }
}
