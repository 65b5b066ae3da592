/*
 * Shows a tree of LibraryClassModel categories and a list of stored LibraryModel styles, both
 * loaded through the Library class and bound as ObservableCollections so adds and removes show at
 * once. Opening an AutoCAD slide library or slide replaces the list's source with SlmVignette
 * previews and saves each slide as a new LibraryModel. Categories are added and renamed in place
 * by swapping the item template's TextBlock and TextBox, which FindTreeViewItem and
 * SearchVisualTree locate; the new name is stored when the TextBox loses focus. Because the list
 * can hold either previews or styles, the item handlers check the DataContext type before acting.
 */
using BIMLib.Models;
using BIMLib.Modules;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BIMLib.Windows
{
    /// <summary>
    /// WindowLibManager.xaml 的交互逻辑
    /// </summary>
    public partial class WindowLibManager : WinBase
    {
        /// <summary>
        /// Set by MenuItemNewLibrary_Click to the id of the category whose menu was used; it starts
        /// as an empty string.
        /// </summary>
        public string CurrentClassId = "";
        /// <summary>
        /// Bound to the tree in the constructor; DeleteClass removes nodes from this collection so
        /// they leave the tree.
        /// </summary>
        private ObservableCollection<LibraryClassModel> m_LibraryClassList;
        /// <summary>
        /// Bound to the list in the Loaded handler; MenuItemDeleteLibraryItem_Click removes deleted
        /// styles from it.
        /// </summary>
        public ObservableCollection<LibraryModel> LibraryList;
        /// <summary>
        /// Hold the slide library and single slide last opened in ButtonOpen_Click; GenerateBadges
        /// decides which one to show from _slideLib's slide count.
        /// </summary>
        private SlideLibObject _slideLib = new SlideLibObject();
        private SlideObject _slide = new SlideObject();
        /// <summary>
        /// Any value above zero changes the window title in the Loaded handler; zero or less keeps
        /// the title set in XAML.
        /// </summary>
        private int m_type;
        public WindowLibManager(int type)
        {
            Guid = new Guid("c7d561cb-0942-b987-9188-19964d1224ce"); //定义窗体ID，一定要加这句，要不窗体关闭、显示有问题。
            m_type = type;
            InitializeComponent();

            //加载文档样式库分类树    
            m_LibraryClassList = Library.GetLibraryClassList();
            // Categories created or deleted later are added to or removed from this same
            // collection, so the tree follows without rebinding.
            TreeViewClass.ItemsSource = m_LibraryClassList;

            //加载slide列表    
            ListViewLibrary.View = ListViewLibrary.FindResource("slideView") as System.Windows.Controls.ViewBase;
            
        }

        /// <summary>
        /// Fills the style list and expands the first category root; it reads Items[0], so the tree
        /// must have at least one root or the lookup throws.
        /// </summary>
        private void WinLibManager_Loaded(object sender, RoutedEventArgs e)
        {
            if(m_type>0)
            {
                Title = "样式库管理";
            }            
            LibraryList= Library.GetLibraryList();
            ListViewLibrary.ItemsSource = LibraryList;
            // Refresh makes the list rebuild its view of the new source.
            ListViewLibrary.Items.Refresh();

            var item = (TreeViewItem)TreeViewClass.ItemContainerGenerator.ContainerFromItem(TreeViewClass.Items[0]);
            item.IsExpanded = true;      
        }
        /// <summary>
        /// Lets the user pick a .slb or .sld file; a cancelled dialog returns before any state
        /// changes, and the extension is lowercased so ".SLB" matches too.
        /// </summary>
        private void ButtonOpen_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.DefaultExt = ".slb";
            dialog.Filter = "AutoCAD Slide Library|*.slb|AutoCAD Slide|*.sld";

            var result = dialog.ShowDialog();
            if (result == false)
                return;
            var ext = Path.GetExtension(dialog.FileName).ToLower();

            // An extension that matches neither case leaves both slide fields as they were, and
            // GenerateBadges still runs on them.
            switch(ext)
            {
                case ".slb":
                    _slideLib = new SlideLibObject(dialog.FileName);
                    break;
                case ".sld":
                    _slide = new SlideObject(dialog.FileName);
                    _slideLib = new SlideLibObject();
                    break;
            }

            GenerateBadges();
        }

        /// <summary>
        /// Builds a 200x150 preview for each slide and also stores each one as a LibraryModel with
        /// a fresh GUID id and a 120x120 image. A library with three slides gives three previews
        /// and three SaveLibrary calls; opening the same file again stores three more records,
        /// since nothing here checks for earlier ones.
        /// </summary>
        private void GenerateBadges()
        {
            var originPt1 = ListViewLibrary.PointToScreen(new Point(0, 0));
            var slmVignettes = new ObservableCollection<SlmVignette>();

            // Choosing a .sld empties _slideLib, so this branch runs only for a library.
            if (_slideLib._Slides.Count > 0)
            {
                foreach (var slide in _slideLib._Slides)
                {
                    // Type reads as width x height, so a 400 by 300 slide shows "400x300".
                    slmVignettes.Add(new SlmVignette()
                    {
                        Name = slide.Key,
                        Type = slide.Value._Size.Width.ToString() + "x" + slide.Value._Size.Height.ToString(),
                        Image = slide.Value.Export(200, 150)
                    });

                    var libObject = new LibraryModel();
                    libObject.Id = Guid.NewGuid().ToString();
                    libObject.Name = slide.Key;
                    libObject.Image = Library.ToByteArray(slide.Value.Export(120, 120));

                    Library.SaveLibrary(libObject);

                    // Yields the rest of the time slice between saves; the loop still runs on the
                    // UI thread inside the click handler.
                    Thread.Sleep(0);
                }
            }
            else
            {
                slmVignettes.Add(new SlmVignette()
                {
                    Name = _slide._Name,
                    Type = _slide._Size.Width.ToString() + "x" + _slide._Size.Height.ToString(),
                    Image = _slide.Export(200, 150)
                });

                var libObject = new LibraryModel();
                libObject.Id = Guid.NewGuid().ToString();
                libObject.Name = _slide._Name;
                libObject.Image = Library.ToByteArray(_slide.Export(120, 120));

                Library.SaveLibrary(libObject);

                Thread.Sleep(0);
            }

            // From here on the list shows SlmVignette previews instead of LibraryList, which is
            // why the item handlers test for LibraryModel.
            ListViewLibrary.ItemsSource = slmVignettes;
            ListViewLibrary.Items.Refresh();
        }

        /// <summary>
        /// Closes the window before running the style's action through Library.LibraryAction with
        /// its style type, object name and file name.
        /// </summary>
        private void OnLibraryItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A slide preview (SlmVignette) is not a style and has nothing to insert.
            if (!((sender as ListViewItem).DataContext is LibraryModel)) return;
            Close();
            var item = sender as ListViewItem;
            var model = item.DataContext as LibraryModel;

            Library.LibraryAction(model.StyleType, model.ObjectName, model.FileName);
        }
        private void Library_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        //判断ListView滚动条是否到底部
        private void ListViewLibrary_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only scroll events raised by a ScrollViewer are handled; the offset is written to
            // the console on each change.
            var scrollViewer = e.OriginalSource as ScrollViewer;

            if (scrollViewer != null)
            {
                Console.WriteLine(e.VerticalOffset.ToString());
                if (IsVerticalScrollBarAtBottom(scrollViewer))
                {
                    TextBlockMsg.Text = "底部";
                }
            }
        }

        //判定scroll是否在底部
        public bool IsVerticalScrollBarAtBottom(ScrollViewer s)
        {
            bool flag = false;
            var dVer = s.VerticalOffset;
            var dViewport = s.ViewportHeight;
            var dExtent = s.ExtentHeight;

            Console.WriteLine("dVer:" + dVer.ToString() + " dViewport:" + dViewport.ToString() + " dExtent:" + dExtent.ToString());

            // An offset of exactly 0 never counts as the bottom, and the end test allows for
            // fractional offsets, e.g. 299.6 + 200 against 500.
            if (dVer != 0)
            {
                if (Math.Abs((dVer + dViewport) - dExtent) < 1)
                {
                    flag = true;
                }
                else
                {
                    flag = false;
                }
            }
            else
            {
                flag = false;
            }

            // This check runs last, so it overrides the offset test, including an offset of 0.
            if (s.VerticalScrollBarVisibility == ScrollBarVisibility.Hidden || s.VerticalScrollBarVisibility == ScrollBarVisibility.Disabled)
            {
                flag = true;
            }

            return flag;
        }

        #region 样式分类树菜单
        /// <summary>
        /// Creates a child category through Library.NewLibraryClass, adds it under the clicked
        /// category, then opens its title for editing. The parent is expanded and laid out first,
        /// because FindTreeViewItem only sees item containers that have been generated.
        /// </summary>
        private void MenuItemNewClass_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            var model = item.DataContext as LibraryClassModel;
            var currId = model.Id;
            var newClass = Library.NewLibraryClass(currId,model.StyleType);

            // Children may be null on a category that has none yet, so the list is created before
            // the new class is added.
            if(model.Children==null)
            {
                model.Children = new ObservableCollection<LibraryClassModel>();
            }
          
            // The search runs under every root.
            var tvi0 = (TreeViewItem)(TreeViewClass.ItemContainerGenerator.ContainerFromItem(TreeViewClass.Items[0]));
            var parentItem = FindTreeViewItem(TreeViewClass, newClass.ParentID);
            if (parentItem != null)
            {
                parentItem.IsExpanded = true;
                parentItem.UpdateLayout();
            }

            // Adding to the bound Children collection is what puts the new node into the tree.
            model.Children.Add(newClass);
            var newItem = FindTreeViewItem(parentItem, newClass.Id);
            // Without a container for the new class there is nothing to rename in place.
            if (newItem == null) return;

            var textBlock = SearchVisualTree<TextBlock>(tvi0);

            var num = VisualTreeHelper.GetChildrenCount(newItem);

            if (newItem != null)
            {
                newItem.UpdateLayout();
                newItem.Focus();
            }
            
            // Takes the first TextBlock and the first TextBox found depth first in the node's
            // template, then hides the title and shows an editor with its text selected; the name
            // is committed in TextBoxTitle_LostFocus.
            var textBlockTitle = SearchVisualTree<TextBlock>(newItem);
            textBlockTitle.Visibility = Visibility.Collapsed;
            var textBoxTitle = SearchVisualTree<TextBox>(newItem);
            textBoxTitle.Visibility = Visibility.Visible;
            textBoxTitle.Focus();
            textBoxTitle.SelectAll();          
        }

        /// <summary>
        /// 查找treeview指定内容
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tarElem"></param>
        /// <returns></returns>
        private T SearchVisualTree<T>(DependencyObject tarElem) where T : DependencyObject
        {
            if (tarElem != null)
            {
                int nChildCount = VisualTreeHelper.GetChildrenCount(tarElem);
                if (nChildCount == 0)
                    return null;

                for (int nIndex = 0; nIndex < nChildCount; nIndex++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(tarElem, nIndex);
                    if ((child != null) && (child is T))
                        return (T)child;

                    T childobj = SearchVisualTree<T>(child);

                    if (childobj != null)
                    {
                        return childobj;
                    }
                }

                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// 查找TreeView子节点
        /// </summary>
        /// <param name="container"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private TreeViewItem FindTreeViewItem(ItemsControl container, string id)
        {
            if (container == null)
            {
                return null;
            }
            else
            {
                // The TreeView itself holds no LibraryClassModel, so its roots are searched.
                var currId = (container.DataContext as LibraryClassModel)?.Id;
                if(currId==id)
                {
                    return container as TreeViewItem;
                }
                else
                {
                    var c = container.Items.Count;
                    for (var i = 0; i < c; i++)
                    {
                        // ContainerFromIndex gives null for items without a container, such as
                        // children of a collapsed node, so those branches are skipped rather than
                        // searched.
                        var childContainer = (TreeViewItem)container.ItemContainerGenerator.ContainerFromIndex(i);
                        if (childContainer == null)
                        {
                            continue;
                        }

                        var res = FindTreeViewItem(childContainer, id);
                        if (res != null)
                        {
                            return res;
                        }

                    }

                    return null;
                }

            }
        }

        private void TextBoxTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
       
        }

        /// <summary>
        /// Commits an in-place rename: it stores the text through Library.ReClassName and swaps the
        /// editor back to the title. The template must place the TextBox in a StackPanel whose
        /// first child is the title TextBlock. An empty text is stored as it is.
        /// </summary>
        private void TextBoxTitle_LostFocus(object sender, RoutedEventArgs e)
        {
            var item = sender as TextBox;
            var model = item.DataContext as LibraryClassModel;     
            var stackPanel = item.Parent as StackPanel;
            var textBlock = stackPanel.Children[0] as TextBlock;
            // The TextBox binding is OneWay, so the model's Title is not updated. This sets a local
            // value on the TextBlock in place of its binding.
            textBlock.Text = item.Text;

            Library.ReClassName(model.Id, item.Text);

            item.Visibility = Visibility.Collapsed;
            textBlock.Visibility = Visibility.Visible;
            textBlock.Focus();
        }

        /// <summary>
        /// Enter and Escape both move focus to the list, which raises LostFocus, so both commit the
        /// edited name; Escape is also marked handled.
        /// </summary>
        private void TextBoxTitle_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key==Key.Enter)
            {
                ListViewLibrary.Focus();
            }
            else if(e.Key==Key.Escape)
            {
                e.Handled = true;
                ListViewLibrary.Focus();
            }
        }

        /// <summary>
        /// Refuses categories marked CanDelete false and those that still have children; otherwise
        /// it deletes the category from storage first, then from the bound tree.
        /// </summary>
        private void MenuItemDeleteClass_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            var model = item.DataContext as LibraryClassModel;

            if(model.CanDelete==false)
            {
                MessageBox.Show("此分类不允许删除！", "提示");
                return;
            }

            var id = model.Id;

            if(model.Children!=null && model.Children.Count > 0)
            {
                MessageBox.Show("此分类还有子类，无法删除！", "提示");
            }
            else
            {
                Library.DeleteLibraryClass(id);

                DeleteClass(m_LibraryClassList, id);
            }
            
        }

        /// <summary>
        /// 删除分类
        /// </summary>
        /// <param name="list"></param>
        /// <param name="id"></param>
        private void DeleteClass(ObservableCollection<LibraryClassModel> list,string id)
        {
            foreach(var item in list)
            {
                if(item.Id==id)
                {
                    list.Remove(item);
                    return;
                }
                else
                {
                    if(item.Children!=null && item.Children.Count > 0)
                    {
                        DeleteClass(item.Children, id);
                    }
                }
            }
        }

        /// <summary>
        /// Starts a rename on an existing category using the same TextBlock and TextBox swap as a
        /// new one, searching for its node from the tree's roots.
        /// </summary>
        private void MenuItemReClassName_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            var model = item.DataContext as LibraryClassModel;

            var childItem = FindTreeViewItem(TreeViewClass, model.Id);
         
            var textBlockTitle = SearchVisualTree<TextBlock>(childItem);
            textBlockTitle.Visibility = Visibility.Collapsed;
            var textBoxTitle = SearchVisualTree<TextBox>(childItem);
            textBoxTitle.Visibility = Visibility.Visible;
            textBoxTitle.Focus();
            textBoxTitle.SelectAll();
        }
        #endregion 样式分类树菜单

        #region 样式菜单响应事件
        /// <summary>
        /// Records the clicked category's id, then asks Library.AddLibrary to add a style of that
        /// category's style type.
        /// </summary>
        private void MenuItemNewLibrary_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            var model = item.DataContext as LibraryClassModel;
            CurrentClassId = model.Id;

            Library.AddLibrary(model.StyleType);           
        }

        /// <summary>
        /// Deletes the style from storage, then removes it from LibraryList.
        /// </summary>
        private void MenuItemDeleteLibraryItem_Click(object sender, RoutedEventArgs e)
        {
            var item = sender as MenuItem;
            var model = item.DataContext as LibraryModel;
            // A slide preview (SlmVignette) is no stored style.
            if (model == null) return;
            var id = model.Id;
            Library.DeleteLibrary(id);

            LibraryList.Remove(model);
        }

        private void MenuItemInsertLibraryItem_Click(object sender, RoutedEventArgs e)
        {
            // Inserts as a double click does.
            var item = sender as MenuItem;
            var model = item.DataContext as LibraryModel;
            if (model == null) return;
            Close();

            Library.LibraryAction(model.StyleType, model.ObjectName, model.FileName);
        }
        #endregion
    }
}
