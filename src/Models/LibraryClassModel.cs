/*
 * Describes one node of a class tree, keyed by Id, whose Children collection nests further nodes
 * of the same type. Only assigning a new Children collection raises PropertyChanged. The other
 * properties notify nobody, and additions or removals inside the collection are reported by the
 * ObservableCollection itself.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace BIMLib.Models
{
    public class LibraryClassModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Null until Children is first assigned.
        /// </summary>
        private ObservableCollection<LibraryClassModel> _children;

        [Key]
        public string Id { get; set; }

        public string ParentID { get; set; }

        public string Title { get; set; }

        public int Type { get; set; }

        public int StyleType { get; set; }

        public bool CanDelete { get; set; }

        public ObservableCollection<LibraryClassModel> Children
        {
            get { return _children; }
            set
            {
                _children = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Children)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
