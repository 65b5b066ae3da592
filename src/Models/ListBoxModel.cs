/*
 * Plain data for one list box item; Command is a string, not an ICommand.
 */
namespace BIMLib.Models
{
    public class ListBoxModel
    {
        public string Title { get; set; }

        public string Icon { get; set; }

        public string ToolTip { get; set; }

        public string GroupName { get; set; }

        public string Command { get; set; }
    }
}
