/*
 * Builds and shows the docked left palette of the design center. It holds a project tree tab
 * followed by one tab of command entries for each module listed in menu.json. State is static and
 * shared: the palette set is built once, later calls only make it visible, and the single tree
 * control is refilled by RefreshDoc. Picking an entry sends its command string to the active
 * drawing, raises MenuSelectionChangedEventHander, and then clears the selection so the same entry
 * can be picked again. MenuModel is the JSON shape of each menu entry.
 */
using BIMLib.Controls;
using BIMLib.Models;
using IntelliCAD.ApplicationServices.Core;
using IntelliCAD.Windows;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Application = IntelliCAD.ApplicationServices.Core.Application;

namespace BIMLib.Modules
{
    public class Menu
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int SetFocus(IntPtr hWnd);

        [System.Runtime.InteropServices.DllImport("User32.dll")]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        // The Palette Set that contains our ToolView
        private static PaletteSet mobjPaletteSetWPF = null;
        /// <summary>
        /// Created together with the class, before any palette exists, so RefreshDoc can fill it
        /// whether or not the palette has been built.
        /// </summary>
        static DocTreeView _treeViewDoc = new DocTreeView();
        /// <summary>
        /// Set after the first Create call; Show uses it to choose between building the palette and
        /// reshowing it.
        /// </summary>
        static bool m_isCreate = false;

        /// <summary>
        /// 菜单事件
        /// </summary>
        public static event MenuSelectionChangedEventHander MenuSelectionChangedEventHander;
        

        public static void Create()
        {
            // Only the first call builds the palette; later calls set Visible on the palette set's
            // dispatcher.
            if (mobjPaletteSetWPF == null)
            {
                try
                {
                    mobjPaletteSetWPF = new PaletteSet("设计中心", new Guid("E69A2D79-BD58-4480-AC5D-274AA59A0AA0"))
                    {
                        Style = PaletteSetStyles.ShowPropertiesMenu | PaletteSetStyles.ShowCloseButton,
                        MinimumSize = new System.Drawing.Size(140, 400),
                        Visible = false
                    };
                    mobjPaletteSetWPF.Dock = DockSides.Left;
                    //绘制TAB
                    TabControlEx tabControlEx = new TabControlEx();
                    
                    mobjPaletteSetWPF.AddVisual("项目", _treeViewDoc);
                    // AddVisual hosts the control inside a Canvas. A Canvas doesn't stretch its
                    // children, so ParentCanvas_SizeChanged sizes the control to the canvas by
                    // hand.
                    Canvas parentCanvas = _treeViewDoc.Parent as Canvas;
                    parentCanvas.SizeChanged += new SizeChangedEventHandler(ParentCanvas_SizeChanged);
                    parentCanvas.VerticalAlignment = VerticalAlignment.Stretch;
                    parentCanvas.HorizontalAlignment = HorizontalAlignment.Stretch;
                    //模块菜单
                    List<MenuModel> menuModels = GetMenus();
                    // GroupBy keeps modules in the order of their first entry in menu.json, so
                    // that order decides the tab order.
                    var modules = menuModels.GroupBy(m => m.Module);
                    foreach (var module in modules)
                    {
                        ObservableCollection<ListBoxModel> listBoxModels = new ObservableCollection<ListBoxModel>();
                        foreach (var item in module)
                        {
                            listBoxModels.Add(new ListBoxModel()
                            {
                                Title = item.Title,
                                Icon = item.Icon,
                                ToolTip = item.ToolTip,
                                GroupName = item.GroupName,
                                Command = item.Command
                            });
                        }
                        // Icon values arrive as full paths, because the MenuModel getter has
                        // already prefixed the icons folder.
                        ListBoxEx listBoxEx = new ListBoxEx(module.Key, listBoxModels);
                        listBoxEx.SelectionChanged += MenuListBox_SelectionChanged;
                        mobjPaletteSetWPF.AddVisual(module.Key, listBoxEx);

                        Canvas pCanvas = listBoxEx.Parent as Canvas;
                        pCanvas.HorizontalAlignment = HorizontalAlignment.Stretch;
                        pCanvas.VerticalAlignment = VerticalAlignment.Stretch;
                        pCanvas.SizeChanged += new SizeChangedEventHandler(ParentCanvas_SizeChanged);
                    }
                    //绘制结束
                    mobjPaletteSetWPF.Visible = true;
                    mobjPaletteSetWPF.Activate(0);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
                m_isCreate = true;
            }
            else
            {
                mobjPaletteSetWPF.Dispatcher.Invoke(() =>
                {
                    mobjPaletteSetWPF.Visible = true;
                });

            }
        }

        /// <summary>
        /// Returns "new" when this call built the palette and "old" when it already existed.
        /// </summary>
        public static string Show()
        {
            if (!m_isCreate)
            {
                Create();
                mobjPaletteSetWPF.Visible = true;
                return "new";
            }
            else
            {
                mobjPaletteSetWPF.Visible = true;
                return "old";
            }
        }

        public static void HideMenu()
        {
            if (mobjPaletteSetWPF != null)
                mobjPaletteSetWPF.Visible = false;
        }

        private static void ParentCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Canvas canvas = sender as Canvas;
            // Sizes the canvas's first child to the canvas's full height and to its width minus 5
            // pixels.
            UserControl docTreeView = canvas.Children[0] as UserControl;
            docTreeView.Height = canvas.ActualHeight;
            docTreeView.Width = canvas.ActualWidth - 5;
        }
        /// <summary>
        /// 刷新文档树
        /// </summary>
        /// <param name="docs"></param>
        public static void RefreshDoc(ObservableCollection<DocModel> docs)
        {
            _treeViewDoc.Retrieve(docs);
        }
        /// <summary>
        /// 打开器件菜单
        /// </summary>
        public static List<MenuModel> GetMenus()
        {
            // menu.json is read from the application folder on every call. A missing file or
            // malformed JSON throws, which Create's catch reports in a message box.
            string menuJson = AppDomain.CurrentDomain.BaseDirectory + "menu.json";
            //读取JSON字符串
            string jsonStr = File.ReadAllText(menuJson);
            List<MenuModel> menus = JsonConvert.DeserializeObject<List<MenuModel>>(jsonStr);
            return menus;
        }
        

        /// <summary>
        /// LISTBOX选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void MenuListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            // Clearing SelectedIndex at the end raises this handler again with index -1, and this
            // return ignores that second call.
            if (listBox.SelectedIndex == -1) return;
            ListBoxModel listBoxModel = e.AddedItems[0] as ListBoxModel;
            if (listBoxModel.Command != null)
            {
                // Focus moves to the drawing window first so the sent command runs there and not
                // in the palette; with no drawing open the command is not sent.
                Application.DocumentManager.MdiActiveDocument?.Window.SetFocus();
                Application.DocumentManager.MdiActiveDocument?.SendStringToExecute(listBoxModel.Command, true, false, true);
            }

            // Raised even for an entry without a command, in which case it passes null.
            MenuSelectionChangedEventHander?.Invoke(listBoxModel.Command);
            // Clearing the selection lets the same entry be picked again on the next click.
            listBox.SelectedIndex = -1;
        }

    }

    public class MenuModel
    {
        /// <summary>
        /// 菜单模块
        /// </summary>
        public string Module { get; set; }
        /// <summary>
        /// 菜单名称
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 菜单图标
        /// </summary>
        private string _icon;
        /// <summary>
        /// The getter prefixes the icons folder in the application directory, so a stored value
        /// "x.png" is returned as the base folder + icons\x.png.
        /// </summary>
        public string Icon
        {
            get { return AppDomain.CurrentDomain.BaseDirectory + @"icons\" + _icon; }
            set { _icon = value; }
        }
        /// <summary>
        /// 菜单描述
        /// </summary>
        public string ToolTip { get; set; }
        /// <summary>
        /// 菜单分类
        /// </summary>
        public string GroupName { get; set; }
        /// <summary>
        /// 菜单命令
        /// </summary>
        public string Command { get; set; }

    }

}
