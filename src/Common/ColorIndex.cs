namespace BIMLib.Common
{
    /// <summary>
    /// CAD 颜色号
    /// </summary>
    public enum ColorIndex
    {
        Red = 1,
        Yellow = 2,
        Green = 3
    }
}
