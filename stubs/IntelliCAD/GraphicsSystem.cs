// 替身：代替 CAD 主程序的图形设备（渲染器）。只保存尺寸和范围，不绘制任何东西。
using System;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Teigha.Runtime;

namespace Teigha.GraphicsSystem
{
    public class GsModule : RXObject
    {
        public Device CreateDevice() => new Device();
    }

    public class Device : RXObject
    {
        public static readonly System.Drawing.Color[] DarkPalette = { System.Drawing.Color.Black };

        public Dictionary Properties { get; } = new Dictionary();

        public object UserGiContext { get; set; }

        public System.Drawing.Rectangle Size { get; private set; }

        public void OnSize(System.Drawing.Rectangle rect) => Size = rect;

        /// <summary>
        /// Does nothing here, whereas the Teigha device redraws its views.
        /// </summary>
        public void Update()
        {
        }

        /// <summary>
        /// The palette is ignored here, whereas Teigha sets the device colours.
        /// </summary>
        public void SetLogicalPalette(System.Drawing.Color[] palette)
        {
        }
    }

    public class LayoutHelperDevice : Device
    {
        public static LayoutHelperDevice SetupActiveLayoutViews(Device device, Teigha.GraphicsInterface.ContextForDbDatabase context) => new LayoutHelperDevice();
    }

    public class View
    {
        public Matrix3d ViewingMatrix => Matrix3d.Identity;

        internal BoundBlock3d Extents { get; set; }
    }

    public class AbstractViewportData : IDisposable
    {
        public AbstractViewportData(DBObject viewport)
        {
        }

        public View GsView { get; } = new View();

        public void SetView(View view)
        {
        }

        public void Dispose()
        {
        }
    }

    public class AbstractViewPE : IDisposable
    {
        private readonly View _view;

        public AbstractViewPE(View view)
        {
            _view = view;
        }

        /// <summary>
        /// Only records the box for GetViewExtents, whereas the Teigha method moves the view to
        /// show it.
        /// </summary>
        public void ZoomExtents(BoundBlock3d box) => _view.Extents = box;

        /// <summary>
        /// 视图只知道上次缩放到的范围
        /// </summary>
        public bool GetViewExtents(BoundBlock3d box)
        {
            if (_view.Extents == null) return false;
            box.Set(_view.Extents.GetMinimumPoint(), _view.Extents.GetMaximumPoint());
            return true;
        }

        public void Dispose()
        {
        }
    }
}

namespace Teigha.GraphicsInterface
{
    public class ContextForDbDatabase : IDisposable
    {
        public ContextForDbDatabase(Database database)
        {
        }

        public bool UseGsModel { get; set; }

        public void Dispose()
        {
        }
    }
}
