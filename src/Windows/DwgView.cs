/*
 * Renders a drawing database into a WinForms panel and edits that same database in place.
 * Construction picks the database, either the active document's or one read from a file.
 * InitializeGraphics then loads a GDI graphics module, builds a device over the panel's window
 * handle and hooks the panel's Paint and Resize events, so the device redraws and resizes with the
 * panel. The add, clear and zoom methods work through transactions on that database, and the zooms
 * finish by re-sizing the device. Dispose comes last: it unhooks the events and frees what the
 * view created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Teigha.Runtime;
using Teigha.DatabaseServices;
using Teigha.GraphicsSystem;
using Teigha.GraphicsInterface;
using Teigha.Geometry;
using IntelliCAD.ApplicationServices;
using Application = IntelliCAD.ApplicationServices.Core.Application;

namespace BIMLib.Windows
{
    /// <summary>
    /// Draws a drawing database into a WinForms panel through a Teigha graphics device. Dispose
    /// releases the device, and the database only when the view read it from a file.
    /// </summary>
    public class DwgView : IDisposable
    {
        private Panel _panel = null;
        /// <summary>
        /// Device returned by the layout-view setup. It stays null until InitializeGraphics
        /// succeeds, which is why paint and resize check it first.
        /// </summary>
        private Device _dev = null;
        /// <summary>
        /// Graphics over the panel handle whose HDC is handed to the device. It is kept for the
        /// view's lifetime so that HDC is not released before Dispose.
        /// </summary>
        private System.Drawing.Graphics _graphics = null;
        private Database _db;
        /// <summary>
        /// Ids of the two lines drawn by the latest AddBasePoint call. Null when none are tracked,
        /// which turns ClearBasePoint into a no-op.
        /// </summary>
        private ObjectIdCollection _basePoint;
        /// <summary>
        /// Set only by the file constructor, so Dispose never frees the active document's database.
        /// </summary>
        private bool _ownsDb;

        public System.Windows.Forms.Panel Panel
        {
            get { return _panel; }
            set
            {
                _panel = value;
                // Assigning a panel runs the full graphics setup against it: handlers are attached
                // to it and a new device is built for its window.
                InitializeGraphics();
            }
        }

        public Database Database
        {
            get { return _db; }
        }

        public void ReSize()
        {
            if (_dev != null)
            {
                System.Drawing.Rectangle rect = _panel.Bounds;
                // Bounds is in parent coordinates; subtracting Location moves it to the origin. A
                // panel at (10, 20) of size 300 by 200 gives the device (0, 0, 300, 200).
                rect.Offset(-_panel.Location.X, -_panel.Location.Y);
                _dev.OnSize(rect);
            }
        }

        protected void OnPaint(object sender, PaintEventArgs e)
        {
            if (_dev != null)
            {
                // Each Paint asks the device to redraw the panel's contents.
                _dev.Update();
            }
        }

        protected void OnReSize(object sender, System.EventArgs e)
        {
            this.ReSize();
        }

        public DwgView(Panel panel)
        {
            // Shows the active document's database, which this view neither owns nor frees.
            _db = Application.DocumentManager.MdiActiveDocument.Database;
            _panel = panel;
            InitializeGraphics();
        }

        public DwgView(Panel panel, string dwgFileName)
        {
            // A database created without default contents, then filled from the file opened for
            // read with sharing allowed; the view owns it.
            _db = new Database(false, true);
            _db.ReadDwgFile(dwgFileName, FileOpenMode.OpenForReadAndAllShare, true, "");
            _ownsDb = true;
            _panel = panel;
            InitializeGraphics();
        }

        private void InitializeGraphics()
        {
            // The HDC taken from this Graphics is given to the device below, so it must exist
            // before the device properties are set.
            _graphics = System.Drawing.Graphics.FromHwnd(_panel.Handle);
            _panel.Resize += new System.EventHandler(OnReSize);
            _panel.Paint += new PaintEventHandler(OnPaint);

            // If the module or device cannot be created, setup ends quietly with _dev still null:
            // nothing is drawn, but the database methods still work.
            using (GsModule gs = (GsModule)SystemObjects.DynamicLinker.LoadModule("WinGDI.txv", false, true))
            {
                if (gs != null)
                {
                    using (Device device = gs.CreateDevice())
                    {
                        if (device != null)
                        {
                            using (Dictionary props = device.Properties)
                            {
                                // Each property is set only when the device reports it, so a
                                // device lacking one still initializes.
                                if (props.Contains("WindowHWND")) props.AtPut("WindowHWND", new RxVariant(_panel.Handle));
                                if (props.Contains("WindowHDC")) props.AtPut("WindowHDC", new RxVariant(_graphics.GetHdc()));
                                if (props.Contains("DoubleBufferEnabled")) props.AtPut("DoubleBufferEnabled", new RxVariant(true));
                                if (props.Contains("EnableSoftwareHLR")) props.AtPut("EnableSoftwareHLR", new RxVariant(true));
                                if (props.Contains("DiscardBackFaces")) props.AtPut("DiscardBackFaces", new RxVariant(true));
                            }

                            // The GI context wraps _db so the device draws that database.
                            ContextForDbDatabase db = new ContextForDbDatabase(_db);
                            db.UseGsModel = true;

                            // The device kept is the one returned for the database's active
                            // layout, with views taken from that layout.
                            _dev = LayoutHelperDevice.SetupActiveLayoutViews(device, db);

                            _dev.UserGiContext = db;
                            _dev.SetLogicalPalette(Device.DarkPalette);

                            System.Drawing.Rectangle rect = _panel.Bounds;
                            rect.Offset(-_panel.Location.X, -_panel.Location.Y);
                            // Sizing once here gives the device its extent before the first Paint
                            // arrives.
                            _dev.OnSize(rect);
                        }
                    }
                }
            }
        }

        public void Save()
        {
            _db.Save();
        }

        /// <summary>
        /// All entities go into the current space in one transaction. If any append throws, the
        /// transaction is disposed uncommitted and none of them are kept.
        /// </summary>
        public void AddEntity(params Teigha.DatabaseServices.Entity[] ents)
        {
            using (Transaction Tx = _db.TransactionManager.StartTransaction())
            {
                BlockTableRecord BTR = Tx.GetObject(_db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                foreach (Teigha.DatabaseServices.Entity ent in ents)
                {
                    BTR.AppendEntity(ent);
                    Tx.AddNewlyCreatedDBObject(ent, true);
                }
                Tx.Commit();
            }
        }

        /// <summary>
        /// Same as the array overload, taking a bound collection; the collection itself is not
        /// changed.
        /// </summary>
        public void AddEntity(ObservableCollection<Teigha.DatabaseServices.Entity> ents)
        {
            using (Transaction Tx = _db.TransactionManager.StartTransaction())
            {
                BlockTableRecord BTR = Tx.GetObject(_db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                foreach (Teigha.DatabaseServices.Entity ent in ents)
                {
                    BTR.AppendEntity(ent);
                    Tx.AddNewlyCreatedDBObject(ent, true);
                }
                Tx.Commit();
            }
        }

        /// <summary>
        /// Marks the origin with an X of two diagonals from -length to +length. For length 5 the
        /// lines run (-5,-5)-(5,5) and (-5,5)-(5,-5).
        /// </summary>
        public void AddBasePoint(int length)
        {
            // A new collection replaces any earlier one, so only the latest pair stays tracked for
            // ClearBasePoint.
            _basePoint = new ObjectIdCollection();
            using (Transaction Tx = _db.TransactionManager.StartTransaction())
            {
                BlockTableRecord BTR = Tx.GetObject(_db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                Line line = new Line(new Point3d((0 - length), (0 - length), 0), new Point3d(length, length, 0));
                BTR.AppendEntity(line);
                Tx.AddNewlyCreatedDBObject(line, true);

                _basePoint.Add(line.ObjectId);

                Line line1 = new Line(new Point3d((0 - length), length, 0), new Point3d(length, (0 - length), 0));
                BTR.AppendEntity(line1);
                Tx.AddNewlyCreatedDBObject(line1, true);

                _basePoint.Add(line1.ObjectId);

                Tx.Commit();
            }
        }

        public void ClearBasePoint()
        {
            if (_basePoint == null)
            {
                return;
            }
            using (Transaction Tx = _db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in _basePoint)
                {
                    // Opened with openErased true so ids whose lines are already erased can still
                    // be opened.
                    DBObject obj = Tx.GetObject(id, OpenMode.ForWrite, true);
                    if (obj != null)
                    {
                        obj.Erase(true);
                    }
                }
                Tx.Commit();
            }
            // Forgetting the ids makes a second call a no-op.
            _basePoint = null;
        }

        /// <summary>
        /// Erases each entity found by probing every handle below Handseed. Entities in every space
        /// and block definition are included, while non-entity objects stay.
        /// </summary>
        public void Clear()
        {
            ObjectIdCollection ids = new ObjectIdCollection();
            using (Transaction Tx = _db.TransactionManager.StartTransaction())
            {
                // Handles run from 0 to Handseed - 1. Unused handles leave id Null and are skipped
                // along with erased ones, and all ids are gathered before any erasing starts.
                for (long i = 0; i < _db.Handseed.Value; i++)
                {
                    ObjectId id = ObjectId.Null;
                    _db.TryGetObjectId(new Handle(i), out id);

                    if ((id != ObjectId.Null) && (!id.IsErased))
                        ids.Add(id);
                }

                foreach (ObjectId id in ids)
                {
                    DBObject obj = Tx.GetObject(id, OpenMode.ForRead, true);
                    if (obj is Entity)
                    {
                        // Opened for read to test the type; only entities are upgraded to write
                        // and erased.
                        obj.UpgradeOpen();
                        obj.Erase(true);
                    }
                }
                Tx.Commit();
            }
        }

        /// <summary>
        /// The box arrives in world coordinates and is transformed in place into view coordinates,
        /// so the caller's box holds view coordinates afterwards.
        /// </summary>
        public void Zoom(BoundBlock3d box)
        {
            using (Transaction Tx = _db.TransactionManager.StartTransaction())
            {
                // The current viewport record is opened for write so SetView can store the new
                // view back into it.
                using (ViewportTableRecord view = (ViewportTableRecord)_db.CurrentViewportTableRecordId.GetObject(OpenMode.ForWrite))
                {
                    using (AbstractViewportData vd = new AbstractViewportData(view))
                    {
                        Teigha.GraphicsSystem.View gsView = vd.GsView;

                        using (AbstractViewPE pe = new AbstractViewPE(gsView))
                        {
                            box.TransformBy(gsView.ViewingMatrix);
                            pe.ZoomExtents(box);
                        }
                        // Writing gsView back stores the zoom in the viewport record before the
                        // commit.
                        vd.SetView(gsView);
                    }
                }
                Tx.Commit();
            }
            // Re-sizing pushes the panel size to the device after the view has changed.
            ReSize();
        }

        public void Zoom(Teigha.DatabaseServices.Extents3d ext)
        {
            BoundBlock3d box = new BoundBlock3d();
            // Extents are turned into a BoundBlock3d so every zoom overload shares one path.
            box.Set(ext.MinPoint, ext.MaxPoint);
            this.Zoom(box);
        }

        public void ZoomWindow(Teigha.Geometry.Point3d minPoint, Teigha.Geometry.Point3d maxPoint)
        {
            BoundBlock3d box = new BoundBlock3d();
            box.Set(minPoint, maxPoint);
            this.Zoom(box);
        }

        /// <summary>
        /// Fills box with the paper-space layout's extents and returns false when both corners
        /// coincide.
        /// </summary>
        private bool GetLayoutExtents(Database db, Teigha.GraphicsSystem.View view, ref BoundBlock3d box)
        {
            BlockTable blockTable = (BlockTable)db.BlockTableId.GetObject(OpenMode.ForRead);

            BlockTableRecord paperSpace = (BlockTableRecord)blockTable[BlockTableRecord.PaperSpace].GetObject(OpenMode.ForRead);
            Teigha.DatabaseServices.Layout layout = (Teigha.DatabaseServices.Layout)paperSpace.LayoutId.GetObject(OpenMode.ForRead);

            Extents3d extents = new Extents3d();

            if (layout.GetViewports().Count > 0)
            {
                bool InitialViewport = true;
                // The first id from GetViewports is skipped; extents are summed over the rest.
                foreach (ObjectId id in layout.GetViewports())
                {
                    if (InitialViewport)
                    {
                        InitialViewport = false;
                    }
                    else
                    {
                        Teigha.DatabaseServices.Viewport viewport = (Teigha.DatabaseServices.Viewport)id.GetObject(OpenMode.ForRead);
                        extents.AddExtents(viewport.GeometricExtents);
                    }
                }
                // Viewport extents are moved into view coordinates, while layout.Extents in the
                // other branch is used as stored.
                extents.TransformBy(view.ViewingMatrix);
                box.Set(extents.MinPoint, extents.MaxPoint);
            }
            else
            {
                extents = layout.Extents;
            }
            box.Set(extents.MinPoint, extents.MaxPoint);

            return extents.MinPoint != extents.MaxPoint;
        }

        public void ZoomExtents()
        {
            using (Transaction Tx = _db.TransactionManager.StartTransaction())
            {
                using (DBObject view = _db.CurrentViewportTableRecordId.GetObject(OpenMode.ForWrite))
                {
                    using (AbstractViewportData vd = new AbstractViewportData(view))
                    {
                        Teigha.GraphicsSystem.View gsView = vd.GsView;

                        using (AbstractViewPE pe = new AbstractViewPE(gsView))
                        {
                            BoundBlock3d box = new BoundBlock3d();

                            // First choice is the extents the view itself reports.
                            bool extentsValid = pe.GetViewExtents(box);

                            // For viewport number 1 the view's extents are also rejected unless
                            // they are strictly wider and taller than empty. For example, min
                            // (0,0) with max (0,5) falls through to the layout extents.
                            if ((view is Teigha.DatabaseServices.Viewport) && ((Teigha.DatabaseServices.Viewport)view).Number == 1)
                            {
                                if (!extentsValid || !(box.GetMinimumPoint().X < box.GetMaximumPoint().X && box.GetMinimumPoint().Y < box.GetMaximumPoint().Y))
                                {
                                    extentsValid = GetLayoutExtents(_db, gsView, ref box);
                                }
                            }
                            else if (!extentsValid)
                            {
                                extentsValid = GetLayoutExtents(_db, gsView, ref box);
                            }

                            // Last resort is a fixed box from the origin, 297 by 210 for metric
                            // drawings and 11 by 8.5 otherwise, put into view coordinates like the
                            // other boxes.
                            if (!extentsValid)
                            {
                                if (_db.Measurement == MeasurementValue.Metric)
                                {
                                    box.Set(Point3d.Origin, new Point3d(297.0, 210.0, 0.0));
                                }
                                else
                                {
                                    box.Set(Point3d.Origin, new Point3d(11.0, 8.5, 0.0));
                                }
                                box.TransformBy(gsView.ViewingMatrix);
                            }
                            pe.ZoomExtents(box);
                        }
                        vd.SetView(gsView);
                    }
                }
                Tx.Commit();
            }
            ReSize();
        }

        public void Dispose()
        {
            // The device is released before the database it renders. Nulling both makes repeated
            // Dispose calls harmless. The active document's database stays open.
            if (_dev != null)
            {
                _dev.Dispose();
                _dev = null;
            }
            _panel.Resize -= OnReSize;
            _panel.Paint -= OnPaint;
            // Disposing the Graphics also releases the HDC handed to the device.
            _graphics?.Dispose();
            _graphics = null;

            if (_db != null && _ownsDb)
            {
                _db.Dispose();
                _db = null;
            }
        }
    }
}
