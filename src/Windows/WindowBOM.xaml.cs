/*
 * Lists the walls, doors and windows of the active drawing in a grid and writes edited door and
 * window sizes back to the drawing. Each time the window is activated, the list is emptied and
 * rebuilt from the active document, so rows follow changes made in the drawing meanwhile. Ending a
 * cell edit looks up the row's ObjectId and changes the matching entity in its own transaction.
 */
using BIMLib.Models;
using IntelliCAD.ApplicationServices;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Teigha.Aec.Arch.DatabaseServices;
using Teigha.DatabaseServices;
using Application = IntelliCAD.ApplicationServices.Core.Application;

namespace BIMLib.Windows
{
    /// <summary>
    /// WindowBOM.xaml 的交互逻辑
    /// </summary>
    public partial class WindowBOM : System.Windows.Window
    {
        /// <summary>
        /// Bound to the grid once in the constructor. Refreshes clear and refill this collection
        /// rather than replacing it, so the binding stays attached.
        /// </summary>
        ObservableCollection<BOM> bomList = new ObservableCollection<BOM>();
        public WindowBOM()
        {
            InitializeComponent();
            DataGridBOM.ItemsSource = bomList;
        }

        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_Activated(object sender, EventArgs e)
        {
            bomList.Clear();
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;


            ObjectIdCollection ids = new ObjectIdCollection();
            // An open-close transaction that is never committed, since objects are only read here.
            using (Transaction Tx = db.TransactionManager.StartOpenCloseTransaction())
            {
                // Every handle below Handseed is probed; unused handles and erased objects are
                // skipped.
                for (long i = 0; i < db.Handseed.Value; i++)
                {
                    ObjectId objId = ObjectId.Null;
                    db.TryGetObjectId(new Handle(i), out objId);

                    if ((objId != ObjectId.Null) && (!objId.IsErased))
                        ids.Add(objId);
                }

                foreach (ObjectId objId in ids)
                {
                    DBObject obj = Tx.GetObject(objId, OpenMode.ForRead, true);
                    if (obj is Entity)
                    {
                        // Kinds are matched by runtime class name, and walls report BaseHeight as
                        // their height. Sizes become integers with Convert.ToInt32, which rounds
                        // half to even, so 2.5 gives 2 and 3.5 gives 4.
                        if (obj.GetRXClass().Name == "AecDbWall")
                        {
                            var wall = obj as Wall;
                            bomList.Add(new BOM() { ClassName = "WALL", ObjectId = obj.ObjectId, Type = "墙", Width = Convert.ToInt32(wall.Width), Height = Convert.ToInt32(wall.BaseHeight) });
                        }
                        if (obj.GetRXClass().Name == "AecDbDoor")
                        {
                            var door = obj as Door;
                            bomList.Add(new BOM() { ClassName = "DOOR", ObjectId = obj.ObjectId, Type = "门", Width = Convert.ToInt32(door.Width), Height = Convert.ToInt32(door.Height) });
                        }
                        if (obj.GetRXClass().Name == "AecDbWindow")
                        {
                            var window = obj as Teigha.Aec.Arch.DatabaseServices.Window;
                            bomList.Add(new BOM() { ClassName = "WINDOW", ObjectId = obj.ObjectId, Type = "窗", Width = Convert.ToInt32(window.Width), Height = Convert.ToInt32(window.Height) });
                        }
                    }
                }
            }
        }

        private void CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;

            BOM row = e.Row.Item as BOM;
            // SortMemberPath names the edited row property, which is Width or Height for the size
            // columns.
            var columnName = e.Column.SortMemberPath;
            ObjectId objectId = row.ObjectId;

            //修改CAD图形上属性
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Opened for write before the text is checked. An early return disposes the
                // transaction without commit, so nothing is stored.
                DBObject obj = trans.GetObject(objectId, OpenMode.ForWrite);
                var value = (e.EditingElement as TextBox).Text;
                // Width or Height text that is not a number is refused, and the cell stays in
                // edit; the drawing stays unchanged.
                if ((columnName == "Width" || columnName == "Height") && !double.TryParse(value, out _)) { e.Cancel = true; return; }
                // Only window and door rows are written; edits on wall rows or on other columns
                // commit with no change.
                if (row.ClassName == "WINDOW")
                {
                    Teigha.Aec.Arch.DatabaseServices.Window window = obj as Teigha.Aec.Arch.DatabaseServices.Window;
                    if (columnName == "Width") 
                    {
                        window.Width = Convert.ToDouble(value);
                    }
                    else if (columnName == "Height") 
                    {
                        window.Height = Convert.ToDouble(value);
                    }
                }
                else if (row.ClassName == "DOOR")
                {
                    Door door = obj as Door;
                    if (columnName == "Width")
                    {
                        door.Width = Convert.ToDouble(value);
                    }
                    else if (columnName == "Height")
                    {
                        door.Height = Convert.ToDouble(value);
                    }
                }
                    // Committing stores the new size in the drawing.
                    trans.Commit();
            }
        }
    }
}
