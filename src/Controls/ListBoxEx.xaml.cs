using BIMLib.Models;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace BIMLib.Controls
{
    /// <summary>
    /// ListBoxEx.xaml 的交互逻辑
    /// </summary>
    public partial class ListBoxEx : UserControl
    {
        private static Thickness _BorderThickness= new Thickness(0, 0, 0, 1);
        public static Thickness BorderThickness
        { 
            get { return _BorderThickness; }
            set { _BorderThickness = value; }
        }

        public ListBoxEx(string name,System.Collections.ObjectModel.ObservableCollection<ListBoxModel> collectionModel)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(collectionModel);
            // Items are grouped by their GroupName property.
            view.GroupDescriptions.Add(new PropertyGroupDescription("GroupName"));
            // With a single group, the header underline is dropped; it is set again for each
            // list box. This must run before InitializeComponent, because the template reads the
            // static value through x:Static.
            BorderThickness = new Thickness(0, 0, 0, 1);
            if (view.Groups.Count == 1)
            {
                BorderThickness = new Thickness(0, 0, 0, 0);
            }
            InitializeComponent();
            this.listBox.Tag = name;
            this.listBox.ItemsSource= view;
            this.listBox.SelectionChanged += ListBox_SelectionChanged;
        }

        public event EventHandler<System.Windows.Controls.SelectionChangedEventArgs> SelectionChanged;

        private void ListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(sender, e);
        }
    }
}
