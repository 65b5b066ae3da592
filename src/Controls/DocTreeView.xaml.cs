/*
 * Tree of DocModel rows. Checkbox clicks, double-clicks and context menu commands on a row become
 * calls on the static Document class or are raised through static events, so subscribers hear them
 * no matter which tree instance fired. The context menu is rebuilt on every opening from the row's
 * Type. MenuItem_Click dispatches on the Name given to each item there, so the two switches must
 * stay in step.
 */
using BIMLib.Common;
using BIMLib.Modules;
using BIMLib.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace BIMLib.Controls
{
    /// <summary>
    /// DocTreeView.xaml 的交互逻辑
    /// </summary>
    public partial class DocTreeView : UserControl
    {
        public ObservableCollection<DocModel> _docModels;

        /// <summary>
        /// These events are static: a handler attached once hears every DocTreeView instance and
        /// stays attached for the life of the process unless it is removed.
        /// </summary>
        public static event DocShowChangedEventHander DocShowChangedEventHander;
        public static event DocSelectedEventHander DocSelectedEventHander;
        public static event AddLayoutEventHander AddLayoutEventHander;
        public static event DeleteDocEventHander DeleteDocEventHander;
        public static event ShowFloorRefEventHander ShowFloorRefEventHander;
        public static event CloneFloorEventHander CloneFloorEventHander;

        public DocTreeView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Binds the tree to the given collection itself; because it is observable, later adds and
        /// removes show up in the tree without calling Retrieve again.
        /// </summary>
        public void Retrieve(ObservableCollection<DocModel> docModels)
        {
            docTree.ItemsSource = docModels;
        }

        private void DocTree_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = PresentationSource.FromVisual(docTree) as System.Windows.Interop.HwndSource;
        }

        private void CheckBoxShow_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox's DataContext is the row's DocModel; only its Title is passed on, first
            // to the static event and then to Document.
            var cbx=sender as CheckBox;
            var model=cbx.DataContext as DocModel;
            DocShowChangedEventHander?.Invoke(model.Title);
            Document.CallDocShowChangedEventHander(model.Title);
        }

        private void StackPanel_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var stackPanel= sender as StackPanel;
            var menus = new List<object>();
            // Items are cleared and recreated on each opening, so the menu reflects current
            // project state and each new MenuItem gets exactly one Click subscription.
            stackPanel.ContextMenu.Items.Clear();
            string type = (stackPanel.DataContext as DocModel).Type;
            switch(type)
            {

                case "PR":
                    menus.Add(new MenuItem() { Header = "项目设置", Name="ProjectSetup" });
                    menus.Add(new MenuItem() { Header = "发布项目", Name = "PublishProject" });
                    break;
                case "MX":
                    menus.Add(new MenuItem() { Header = "置为当前", Name = "SetCurrent" });
                    break;
                case "FS":
                    menus.Add(new MenuItem() { Header = "新建楼层", Name = "AddFloor" });
                    // The floor reference items depend on project state: with RefBlockId 0 neither
                    // is offered; otherwise exactly one is, Show when ShowFloorRef is false and
                    // Hide when it is true.
                    if (Document.Project.RefBlockId != 0 && !Document.Project.ShowFloorRef)
                    {
                        menus.Add(new MenuItem() { Header = "显示楼层参照", Name = "ShowFloorRef" });
                    }
                    if (Document.Project.RefBlockId != 0 && Document.Project.ShowFloorRef)
                    {
                        menus.Add(new MenuItem() { Header = "隐藏楼层参照", Name = "HideFloorRef" });
                    }
                    break;
                case "FL":
                    menus.Add(new MenuItem() { Header = "重命名", Name = "ReName" });
                    menus.Add(new MenuItem() { Header = "删除", Name = "Delete" });
                    menus.Add(new MenuItem() { Header = "楼层设置",Name="SetupFloor"});
                    menus.Add(new Separator());
                    menus.Add(new MenuItem() { Header = "显示为描绘参照", Name = "SetupRef" });
                    menus.Add(new MenuItem() { Header = "复制楼层到当前",Name = "CloneFloor" });
                    break;
                case "TZ":
                    menus.Add(new MenuItem() { Header = "置为当前", Name = "SetCurrent" });
                    menus.Add(new MenuItem() { Header = "重命名", Name = "ReName" });
                    menus.Add(new MenuItem() { Header = "删除", Name = "Delete" });
                    break;
                case "EL":
                    menus.Add(new MenuItem() { Header = "新建图纸", Name = "AddLayout" });
                    break;
                case "SL":
                    menus.Add(new MenuItem() { Header = "新建图纸", Name = "AddLayout" });
                    break;

            }


            // A Type not listed above leaves the menu empty after the Clear.
            if (menus.Count > 0)
            {
                AddContextMenu(stackPanel.ContextMenu, menus);
            }
        }

        /// <summary>
        /// Separators are added as items, but only MenuItem entries get the Click handler.
        /// </summary>
        private void AddContextMenu(ContextMenu contextMenu, List<object> menus)
        {
            foreach (var obj in menus)
            {
                contextMenu.Items.Add(obj);
                if(obj is MenuItem)
                {
                    (obj as MenuItem).Click += MenuItem_Click;
                }
            }
        }

        private void MenuItem_Click(object sender,RoutedEventArgs e)
        {
            var mi=sender as MenuItem;
            var doc = IntelliCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            // The DocModel comes from the menu item's DataContext, which this method expects to be
            // the row the menu was opened on; ProjectSetup, ShowFloorRef and HideFloorRef do not
            // use it.
            var dm = mi.DataContext as DocModel;
            switch (mi.Name)
            {
                case "ProjectSetup":
                    doc.SendStringToExecute("^C_xmsz", true, false, true);
                    break;
                case "SetCurrent":
                    Document.SetCurrentLayout(dm);
                    break;
                case "AddLayout":
                    AddLayoutEventHander?.Invoke(dm.Title,dm.Type);
                    break;
                case "AddFloor":
                    Document.AddFloor(dm);
                    break;
                case "Delete":
                    Delete(dm);
                    break;
                case "ReName":
                    // Rename works by sending a command string to the active document, with the
                    // row title and a trailing space appended.
                    doc.SendStringToExecute("^C_tzgl R " + dm.Title + " ", true, false, true);
                    break;
                case "SetupFloor":
                    Document.SetupFloor(dm);
                    break;
                case "SetupRef":
                    Document.CallSetupRefEventHander(dm.Title);
                    break;
                case "ShowFloorRef":
                    ShowFloorRefEventHander?.Invoke(true);
                    break;
                case "HideFloorRef":
                    ShowFloorRefEventHander?.Invoke(false);
                    break;
                case "CloneFloor":
                    CloneFloorEventHander?.Invoke(dm.Title);
                    break;
            }
        }

        private void Delete(DocModel docModel)
        {
            // Deletion itself is left to DeleteDocEventHander subscribers; this method only asks
            // for confirmation and raises the event with title and type on OK.
            var result=MessageBox.Show($"确定要删除{docModel.Title}文档，删除后不可恢复！","提示",MessageBoxButton.OKCancel,MessageBoxImage.Question);
            if(result== MessageBoxResult.OK)
            {
                DeleteDocEventHander?.Invoke(docModel.Title,docModel.Type);
            }
        }


        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount is 2 on the second press of a double-click, so single presses do nothing
            // here.
            bool isDoubleClick=e.ClickCount == 2;
            if (isDoubleClick)
            {
                var sp = sender as StackPanel;
                var data = sp.DataContext as DocModel;
                // Only rows of Type MX, FL or TZ raise DocSelectedEventHander; other types ignore
                // double-clicks.
                if(data.Type=="MX"|| data.Type == "FL" || data.Type == "TZ" )
                {
                    DocSelectedEventHander?.Invoke(data.Title);
                }
            }
        }
    }
}
