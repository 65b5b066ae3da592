/*
 * Delegate types for module events such as menu commands, library actions and document changes,
 * reusing two signatures from BIMLib.Controls under the same names.
 */
namespace BIMLib.Modules
{
    public delegate void MenuSelectionChangedEventHander(string command);
    public delegate void LibraryActionEventHander(int styleType, string styleName, string dwgFileName);

    public delegate void LibraryAddEventHander(int type);

    public delegate void SetupRefEventHander(string docTitle);
    public delegate void DocShowChangedEventHander(string docTitle);
    public delegate void AddLayoutEventHander(string docTitle, string docType);
}
