/*
 * A WPF dialog for building a column grid on four sides (up, down, left, right), each a list of
 * bay widths with repeat counts, with a live preview in an embedded drawing view. A radio button
 * picks the side being edited. Clicking a width in the list box, or typing a space-separated list
 * into the text box, changes that side. Each edit recomputes the X and Y totals, then rebuilds
 * every grid line and replaces the preview contents. Window_Loaded must run before any redraw,
 * because it copies a base drawing to a temporary file and opens the view on it. OK saves that
 * drawing and sets Result to "ok", Cancel sets "cancel", and closing disposes the view.
 */
using BIMLib.Common;
using BIMLib.Models;
using IntelliCAD.ApplicationServices.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace BIMLib.Windows
{
    /// <summary>
    /// WindowCustomColumnGrid.xaml 的交互逻辑
    /// </summary>
    public partial class WindowCustomColumnGrid : WinBase
    {
        /// <summary>
        /// Preview over the temporary drawing: created in Window_Loaded, emptied and refilled by
        /// every redraw or clear, and disposed in Window_Closed.
        /// </summary>
        DwgView _dview;
        /// <summary>
        /// Bound to the XTotal and YTotal controls in Window_Loaded, so the values RefreshTotal
        /// assigns show up through change notification.
        /// </summary>
        TotalModel _totalModel=new TotalModel();
        /// <summary>
        /// One bay list per side, keyed by the names added in Init_LineGrid; RadioButton_Checked
        /// indexes it with a radio button's Name, so those names must equal these keys.
        /// </summary>
        Dictionary<string, ObservableCollection<ColumnGrid>> _columnGridDict=new Dictionary<string, ObservableCollection<ColumnGrid>>();
        public string Result { get; set; }

        /// <summary>
        /// Key of the side currently shown in the data grid and text box; input from the list box
        /// and the text box goes to this side.
        /// </summary>
        string _currColumnGridData= "upColumnGrid";
        /// <summary>
        /// Init_LineGrid runs before InitializeComponent so the four keys already exist when any
        /// handler raised while the XAML loads indexes the dictionary; the mouse hook comes after,
        /// once _listBoxGridSpace has been created.
        /// </summary>
        public WindowCustomColumnGrid()
        {
            Guid = new Guid("c889125a-c22e-4cca-8e80-8bab0d91701a");
            this.Init_LineGrid();
            InitializeComponent();

            _listBoxGridSpace.PreviewMouseDown += _listBoxGridSpace_PreviewMouseDown;
        }

        /// <summary>
        /// A single click on a list box item appends a bay of that item's width with count 1 to the
        /// current side, then redraws and rewrites the text box. Later clicks of a multi-click are
        /// ignored, so a double-click adds the bay only once.
        /// </summary>
        private void _listBoxGridSpace_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1) return;
            Debug.WriteLine(e.ClickCount);

            // Maps whatever visual was clicked to its enclosing ListBoxItem; the result is null
            // for clicks on empty list space. The item's DataContext is cast to int, so the list
            // items must be ints.
            ListBoxItem item = ItemsControl.ContainerFromElement(_listBoxGridSpace, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (null != item)//不为null表示点击到了子项
            {
                this._columnGridDict[_currColumnGridData].Add(new Models.ColumnGrid { Name = (int)item.DataContext, Num = 1 });
                GenColumnGrid();
                RefreshInput();
            }

        }

        private void Window_Closed(object sender, EventArgs e)
        {
            _dview.Dispose();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
        /// <summary>
        /// Resets all four sides to new empty collections and both totals to zero. Clearing first
        /// keeps the Add calls from throwing on duplicate keys when ButtonClear_Click calls this
        /// again. Because the collections are replaced, anything bound to the old ones has to be
        /// pointed at the new ones.
        /// </summary>
        private void Init_LineGrid()
        {
            this._columnGridDict.Clear();
            this._columnGridDict.Add("upColumnGrid", new ObservableCollection<ColumnGrid>());
            this._columnGridDict.Add("downColumnGrid", new ObservableCollection<ColumnGrid>());
            this._columnGridDict.Add("leftColumnGrid", new ObservableCollection<ColumnGrid>());
            this._columnGridDict.Add("rightColumnGrid", new ObservableCollection<ColumnGrid>());
            _totalModel.XTotal = 0;
            _totalModel.YTotal = 0;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            XTotal.DataContext = this._totalModel;
            YTotal.DataContext = this._totalModel;
            
            // The preview edits a copy, never the base file: the copy is the BASEFILE drawing
            // under the application directory, written to LOGFILEPATH plus "gridtemp.dwg". These
            // are plain string joins, so both path prefixes must end with a separator.
            string gridTempFile = IntelliCAD.ApplicationServices.Core.Application.GetSystemVariable("LOGFILEPATH").ToString() + "gridtemp.dwg";
            FileHelper.CopyFile(AppDomain.CurrentDomain.BaseDirectory + IntelliCAD.ApplicationServices.Core.Application.GetSystemVariable("BASEFILE").ToString(), gridTempFile);

            _dview = new DwgView(PanelDwg, gridTempFile);
            _dview.ZoomExtents();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // The drawing is saved before Result is set and the window closes.
            _dview.Save();
            this.Result = "ok";
            this.Exit();
        }

        /// <summary>
        /// Rebuilds every line from scratch from the four lists, so edits to any side show at once.
        /// Vertical lines come from the up and down bays, horizontal lines from the left and right
        /// bays. Red border verticals sit at x = 0 and x = XTotal. The lines then replace whatever
        /// the view held.
        /// </summary>
        private void GenColumnGrid()
        {
             RefreshTotal();
            
            //add x desplace
            double xEnd = 10000.0;
            if (_totalModel.XTotal != 0)
            {
                xEnd = _totalModel.XTotal + 1000;
            }
            double yEnd = 10000.0;
            if (_totalModel.YTotal != 0)
            {
                yEnd = _totalModel.YTotal + 1000;
            }

            Line line;
            double x, y;
            ObservableCollection<Teigha.DatabaseServices.Entity> entities = new ObservableCollection<Teigha.DatabaseServices.Entity>();
            //x辅轴
            if (xEnd > 0)
            {
                line = new Line(new Point3d(0.0, -1000.0, 0.0), new Point3d(0.0, yEnd, 0.0));
                line.ColorIndex = (int)ColorIndex.Red;
                entities.Add(line);

                line = new Line(new Point3d(this._totalModel.XTotal, -1000.0, 0.0), new Point3d(this._totalModel.XTotal, yEnd, 0.0));
                line.ColorIndex = (int)ColorIndex.Red;
                entities.Add(line);
            }


            //下网格
            //有下网格
            if (this._columnGridDict["downColumnGrid"].Count > 0)
            {
                x = 0.0;
                // When an up grid also exists, down lines stop 1500 short of yEnd and leave the
                // top band to the up lines, e.g. YTotal 6000 gives yEnd 7000 and down lines end at
                // 5500.
                double yEndTemp = this._columnGridDict["upColumnGrid"].Count > 0 ? yEnd - 1500 : yEnd;
                foreach (Models.ColumnGrid columnGrid in this._columnGridDict["downColumnGrid"])
                {
                    for (int i = 0; i < columnGrid.Num; i++)
                    {
                        // x is the running sum of bay widths; a line landing exactly on XTotal is
                        // skipped because the border line is already there, e.g. bays 3000*2 give
                        // a line at 3000, and the one at 6000 is skipped.
                        x += columnGrid.Name;
                        if (x == this._totalModel.XTotal) continue;

                        line = new Line(new Point3d(x, -1000.0, 0.0), new Point3d(x, yEndTemp, 0.0));
                        line.ColorIndex = (int)ColorIndex.Red;
                        entities.Add(line);
                    }
                }
            }

            //上网格
            if (this._columnGridDict["upColumnGrid"].Count > 0)
            {
                x = 0.0;
                // Same value as the down lines' end, so the two sets meet at one height.
                double yStartTemp = this._columnGridDict["downColumnGrid"].Count > 0 ? yEnd - 1500 : yEnd;
                foreach (Models.ColumnGrid columnGrid in this._columnGridDict["upColumnGrid"])
                {
                    for (int i = 0; i < columnGrid.Num; i++)
                    {
                        x += columnGrid.Name;
                        if (x == this._totalModel.XTotal) continue;

                        // With a down grid, up lines start at yStartTemp, where the down lines end,
                        // and are yellow to tell them apart.
                        line = new Line(new Point3d(x, this._columnGridDict["downColumnGrid"].Count > 0 ? yStartTemp : -1000.0, 0.0), new Point3d(x, yEnd, 0.0));
                        line.ColorIndex = this._columnGridDict["downColumnGrid"].Count > 0 ? (int)ColorIndex.Yellow : (int)ColorIndex.Red;
                        entities.Add(line);
                    }
                }
            }

            //左网格
            if (this._columnGridDict["leftColumnGrid"].Count > 0)
            {
                // Horizontal lines start with one at y = 0, then one at each running sum, spanning
                // -1000 to xEnd. Unlike the verticals, no line is skipped at YTotal and no
                // separate border is drawn.
                y = 0.0;
                line = new Line(new Point3d(-1000.0, y, 0.0), new Point3d(xEnd, y, 0.0));
                line.ColorIndex = (int)ColorIndex.Green;
                entities.Add(line);
                
                foreach (ColumnGrid columnGrid in this._columnGridDict["leftColumnGrid"])
                {
                    for (int i = 0; i < columnGrid.Num; i++)
                    {
                        y += columnGrid.Name;

                        line = new Line(new Point3d(-1000.0, y, 0.0), new Point3d(xEnd, y, 0.0));
                        line.ColorIndex = (int)ColorIndex.Green;
                        entities.Add(line);
                    }
                }
            }

            //右网格
            if (this._columnGridDict["rightColumnGrid"].Count > 0)
            {
                y = 0.0;
                // With a left grid, right lines start at xEnd - 1000 - XTotal + 500 and are yellow,
                // as the up lines are against the down lines.
                bool hasLeft = this._columnGridDict["leftColumnGrid"].Count > 0;
                // When XTotal is nonzero, xEnd is XTotal + 1000, so this reduces to 500, e.g.
                // XTotal 7200 gives xEnd 8200 and a start of 500. With XTotal 0 it is 10000 - 1000
                // + 500 = 9500.
                double xStartTemp = hasLeft ? xEnd - 1000 - this._totalModel.XTotal + 500 : -1000.0;
                int color = hasLeft ? (int)ColorIndex.Yellow : (int)ColorIndex.Green;
                line = new Line(new Point3d(xStartTemp, y, 0.0), new Point3d(xEnd, y, 0.0));
                line.ColorIndex = color;
                entities.Add(line);

                foreach (ColumnGrid columnGrid in this._columnGridDict["rightColumnGrid"])
                {
                    for (int i = 0; i < columnGrid.Num; i++)
                    {
                        y += columnGrid.Name;

                        line = new Line(new Point3d(xStartTemp, y, 0.0), new Point3d(xEnd, y, 0.0));
                        line.ColorIndex = color;
                        entities.Add(line);
                    }
                }
            }

            // Emptying the view first makes each redraw replace the previous lines instead of
            // stacking on them.
            _dview.Clear();
            _dview.AddBasePoint(80);
            _dview.AddEntity(entities);
            _dview.ZoomExtents();

            this.PanelDwg.Refresh();
        }

        /// <summary>
        /// Each side's length is the sum of width times count. XTotal takes the longer of up and
        /// down, YTotal the longer of left and right, e.g. up 3000*2 and down 4000 give XTotal
        /// 6000.
        /// </summary>
        private void RefreshTotal()
        {
            double xTotalUp = 0.0;
            foreach (Models.ColumnGrid columnGrid in this._columnGridDict["upColumnGrid"])
            {
                xTotalUp += columnGrid.Name * columnGrid.Num;
            }
            double xTotalDown = 0.0;
            foreach (Models.ColumnGrid columnGrid in this._columnGridDict["downColumnGrid"])
            {
                xTotalDown += columnGrid.Name * columnGrid.Num;
            }

            double yTotalLeft = 0.0;
            foreach (Models.ColumnGrid columnGrid in this._columnGridDict["leftColumnGrid"])
            {
                yTotalLeft += columnGrid.Name * columnGrid.Num;
            }

            double yTotalRight = 0.0;
            foreach (Models.ColumnGrid columnGrid in this._columnGridDict["rightColumnGrid"])
            {
                yTotalRight += columnGrid.Name * columnGrid.Num;
            }
            _totalModel.XTotal = xTotalUp >= xTotalDown ? xTotalUp : xTotalDown;
            _totalModel.YTotal = yTotalLeft >= yTotalRight ? yTotalLeft : yTotalRight;
        }
        private void ButtonCanel_Click(object sender, RoutedEventArgs e)
        {
            this.Result = "cancel";
            this.Exit();
        }


        private void Exit()
        {
            this.Close();
        }
        /// <summary>
        /// Rebinds the data grid and rewrites the text box for the chosen side. No redraw is
        /// needed, since every side is always drawn. A radio button whose Name is not a dictionary
        /// key throws here.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            var o = sender as RadioButton;
            _currColumnGridData = o.Name;
            this.DataGrid.DataContext = this._columnGridDict[_currColumnGridData];
            RefreshInput();
        }

        /// <summary>
        /// Resets all four sides, not only the current one, and both totals. The data grid is
        /// rebound because Init_LineGrid created new collections.
        /// </summary>
        private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            Init_LineGrid();
            textBoxInput.Text = "";
            this.DataGrid.DataContext = this._columnGridDict[_currColumnGridData];

            _dview.Clear();
            _dview.ZoomExtents();
            this.PanelDwg.Refresh();
        }
        private void TexBoxInput_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            if (e.Key == System.Windows.Input.Key.Space || e.Key == System.Windows.Input.Key.Return)
            {
                
                // Space or Return replaces the current side with the typed list. Each word is a
                // bay of count 1, or a*b for bay a repeated b times as RefreshInput writes it.
                this._columnGridDict[_currColumnGridData].Clear();
                // RemoveEmptyEntries drops the empty words left by repeated spaces. e.Handled is
                // never set, so a pressed Space is still typed into the box after parsing.
                string input= textBoxInput.Text.Trim();
                string[] inputArr = input.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string s in inputArr)
                {
                    // For example "3000*2" gives width 3000 with count 2, "4500" gives 4500 with
                    // count 1, and in "3000*2*5" only the first two parts are read.
                    var bay = s.Split('*');
                    int num = 1;
                    // A word that is not a number, or a*b with a part that is not, is skipped.
                    if (!int.TryParse(bay[0], out int name) || (bay.Length > 1 && !int.TryParse(bay[1], out num))) continue;
                    this._columnGridDict[_currColumnGridData].Add(new ColumnGrid { Name = name, Num = num });
                }
                // The text box is left as typed; RefreshInput is not called here.
                GenColumnGrid();
            }
        }

        private void TextBoxInput_GotFocus(object sender, RoutedEventArgs e)
        {
            // Puts the caret at the end when the box gains focus, so typing appends to the list.
            textBoxInput.SelectionStart = textBoxInput.Text.Length;
        }

        /// <summary>
        /// Writes the current side in the a*b form the key handler parses, with count 1 written as
        /// a bare width and a space after every entry, e.g. 3000 twice then 4500 once gives "3000*2
        /// 4500 ".
        /// </summary>
        private void RefreshInput()
        {
            if (textBoxInput == null) return; //避免初始化页面时为null

            textBoxInput.Text = "";
            foreach (ColumnGrid columnGrid in this._columnGridDict[_currColumnGridData])
            {
                textBoxInput.Text += columnGrid.Num > 1 ? columnGrid.Name + "*" + columnGrid.Num : columnGrid.Name.ToString();
                textBoxInput.Text += " ";
            }
        }
    }

    /// <summary>
    /// Change notification for the two totals shown in the window. Each setter raises
    /// PropertyChanged on every assignment, even when the value is unchanged.
    /// </summary>
    public class TotalModel : System.ComponentModel.INotifyPropertyChanged
    {

        private double _xTotal;
        public double XTotal
        {
            get => _xTotal; set
            {
                _xTotal = value;
                if (PropertyChanged != null)
                {
                    OnPropertyChanged("XTotal");
                }
            }
        }
        private double _yTotal;
        public double YTotal
        {
            get => _yTotal; set
            {
                _yTotal = value;
                if (PropertyChanged != null)
                {
                    OnPropertyChanged("YTotal");
                }
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
