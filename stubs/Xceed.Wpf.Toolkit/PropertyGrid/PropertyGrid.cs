// 替身：代替 Xceed WPF 工具包的属性表控件，只有本项目调用的成员；无搜索、排序和样式。
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Xceed.Wpf.Toolkit.PropertyGrid
{
    /// <summary>
    /// 属性表中的一行
    /// </summary>
    public class PropertyItem
    {
        public string PropertyName { get; set; }

        public FrameworkElement Editor { get; set; }
    }

    /// <summary>
    /// 按分类列出所选对象的可见属性，每个属性一个编辑器
    /// </summary>
    public class PropertyGrid : UserControl
    {
        public static readonly DependencyProperty SelectedObjectProperty = DependencyProperty.Register(
            nameof(SelectedObject), typeof(object), typeof(PropertyGrid), new PropertyMetadata(null, (d, e) => ((PropertyGrid)d).Refresh()));

        private readonly StackPanel _panel = new StackPanel();

        public PropertyGrid()
        {
            Content = new ScrollViewer { Content = _panel };
        }

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        /// <summary>
        /// Only stored here and no search box is drawn, whereas the Xceed grid shows or hides one
        /// by this flag.
        /// </summary>
        public bool ShowSearchBox { get; set; }

        public bool ShowSortOptions { get; set; }

        public List<PropertyItem> Properties { get; } = new List<PropertyItem>();

        private void Refresh()
        {
            _panel.Children.Clear();
            Properties.Clear();
            var obj = SelectedObject;
            if (obj == null) return;
            var type = obj.GetType();
            var orders = type.GetCustomAttributes<CategoryOrderAttribute>().ToDictionary(a => a.Name, a => a.Order);
            var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetCustomAttribute<BrowsableAttribute>()?.Browsable != false);
            foreach (var group in props.GroupBy(p => p.GetCustomAttribute<CategoryAttribute>()?.Category ?? "杂项")
                .OrderBy(g => orders.TryGetValue(g.Key, out var order) ? order : int.MaxValue))
            {
                _panel.Children.Add(new TextBlock { Text = group.Key, FontWeight = FontWeights.Bold, Margin = new Thickness(2, 6, 2, 2) });
                foreach (var p in group)
                {
                    var editor = CreateEditor(obj, p);
                    Properties.Add(new PropertyItem { PropertyName = p.Name, Editor = editor });
                    var row = new DockPanel { Margin = new Thickness(2) };
                    var label = new TextBlock { Text = p.GetCustomAttribute<DisplayAttribute>()?.Name ?? p.Name, Width = 100, ToolTip = p.GetCustomAttribute<DisplayAttribute>()?.Description };
                    row.Children.Add(label);
                    row.Children.Add(editor);
                    _panel.Children.Add(row);
                }
            }
        }

        private static FrameworkElement CreateEditor(object obj, PropertyInfo p)
        {
            var readOnly = p.GetCustomAttribute<ReadOnlyAttribute>()?.IsReadOnly == true || !p.CanWrite;
            var binding = new Binding(p.Name) { Source = obj, Mode = readOnly ? BindingMode.OneWay : BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            var source = p.GetCustomAttribute<ItemsSourceAttribute>();
            if (source != null)
            {
                var comboBox = new ComboBox
                {
                    ItemsSource = ((IItemsSource)Activator.CreateInstance(source.Type)).GetValues(),
                    DisplayMemberPath = nameof(Item.DisplayName),
                    SelectedValuePath = nameof(Item.Value),
                    IsEnabled = !readOnly
                };
                comboBox.SetBinding(Selector.SelectedValueProperty, binding);
                return comboBox;
            }
            // Any property without ItemsSource gets a plain TextBox whatever its type, whereas the
            // Xceed grid picks an editor by type, such as a check box for bool.
            var textBox = new TextBox { IsReadOnly = readOnly };
            textBox.SetBinding(TextBox.TextProperty, binding);
            return textBox;
        }
    }
}
