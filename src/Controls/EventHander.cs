/*
 * Delegate types for control events: most pass a document title, some add a document type, and one
 * passes only a show flag.
 */
namespace BIMLib.Controls
{
    public delegate void DocSelectedEventHander(string docTitle);
    public delegate void ShowFloorRefEventHander(bool show);

    public delegate void CloneFloorEventHander(string docTitle);
    public delegate void DeleteDocEventHander(string docTitle, string docType);

    public delegate void DocShowChangedEventHander(string docTitle);
    public delegate void AddLayoutEventHander(string docTitle, string docType);
}
