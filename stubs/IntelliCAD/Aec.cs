// 替身：代替 CAD 主程序的建筑对象（墙、门、窗），只有本项目读写的尺寸。
namespace Teigha.Aec.Arch.DatabaseServices
{
    public class Wall : Teigha.DatabaseServices.Entity
    {
        internal override string ClassName => "AecDbWall";

        public double Width { get; set; }

        public double BaseHeight { get; set; }
    }

    public class Door : Teigha.DatabaseServices.Entity
    {
        internal override string ClassName => "AecDbDoor";

        public double Width { get; set; }

        public double Height { get; set; }
    }

    public class Window : Teigha.DatabaseServices.Entity
    {
        internal override string ClassName => "AecDbWindow";

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
