/*
 * Delegate types that check a floor or layout, each returning a string.
 */
using BIMLib.Models;

namespace BIMLib.Windows
{
    public delegate string CheckFloorEventHander(FloorModel floor);
    public delegate string CheckLayoutEventHander(LayoutModel layout);

}
