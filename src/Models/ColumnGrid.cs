/*
 * Holds a column grid entry as a double Name and an int Num. Every set raises PropertyChanged with
 * that property's name so bound views refresh, even when the new value equals the old one.
 */
using System.ComponentModel;

namespace BIMLib.Models
{
    public class ColumnGrid : INotifyPropertyChanged
    {
        private double _name;
        private int _num;

        public double Name
        {
            get { return _name; }
            set { 
                _name = value; 
                if(PropertyChanged!=null)
                {
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public int Num
        {
            get { return _num; }
            set
            {
                _num = value;
                if (PropertyChanged != null)
                {
                    this.OnPropertyChanged("Num");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Does nothing when no handler is attached, so setting a property with no listener is
            // harmless.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
