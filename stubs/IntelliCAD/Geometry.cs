// 替身：代替 CAD 主程序的几何类型，只有本项目调用的成员。
namespace Teigha.Geometry
{
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Point3d Origin => new Point3d(0, 0, 0);

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;

        public static bool operator !=(Point3d a, Point3d b) => !(a == b);

        public override bool Equals(object obj) => obj is Point3d p && p == this;

        public override int GetHashCode() => (X, Y, Z).GetHashCode();
    }

    /// <summary>
    /// 方向；替身的视口不用坐标轴方向
    /// </summary>
    public struct Vector3d
    {
        /// <summary>
        /// The arguments are ignored here, whereas the Teigha Vector3d keeps X, Y and Z.
        /// </summary>
        public Vector3d(double x, double y, double z)
        {
        }
    }

    /// <summary>
    /// 视图矩阵；替身的视图不做变换，只有单位矩阵
    /// </summary>
    public struct Matrix3d
    {
        public static Matrix3d Identity => new Matrix3d();
    }

    /// <summary>
    /// 包围盒
    /// </summary>
    public class BoundBlock3d
    {
        private Point3d _min;
        private Point3d _max;

        public BoundBlock3d Set(Point3d point1, Point3d point2)
        {
            _min = point1;
            _max = point2;
            return this;
        }

        public Point3d GetMinimumPoint() => _min;

        public Point3d GetMaximumPoint() => _max;

        /// <summary>
        /// Returns this box unchanged; the Teigha method applies the matrix.
        /// </summary>
        public BoundBlock3d TransformBy(Matrix3d matrix) => this;
    }
}
