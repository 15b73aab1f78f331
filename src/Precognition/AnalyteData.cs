using Precognition.ViewModels;
using System.Linq;
using System.Windows.Controls;

namespace Precognition
{
    /// <summary>
    /// A class to help facilitate editing values of the analyte.  As a View Model, it defines 
    /// get and set functionality using OnPropertyChanged, inherited from the ViewModelBase class
    /// </summary>
    public class AnalyteData : ViewModelBase
    {
        /// <summary>
        /// Every setter raises a change notification, even when the new value equals the old one.
        /// Bound views refresh on each assignment.
        /// </summary>
        private string _name;
        private double _dwell;
        private double _settle;
        private double _bkg_counts;
        private double _peak_counts;
        public double _flicker;

        /// <summary>
        /// Each setter passes its property name as a string. That string must match the property
        /// name exactly, or bound views will not update.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public double Dwell
        {
            get { return _dwell; }
            set { _dwell = value; OnPropertyChanged("Dwell"); }
        }

        public double Settle
        {
            get { return _settle; }
            set { _settle = value; OnPropertyChanged("Settle"); }
        }

        public double BackgroundCounts
        {
            get { return _bkg_counts; }
            set { _bkg_counts = value; OnPropertyChanged("BackgroundCounts"); }
        }

        public double PeakCounts
        {
            get { return _peak_counts; }
            set { _peak_counts = value; OnPropertyChanged("PeakCounts"); }
        }

        public double Flicker
        {
            get { return _flicker; }
            set { _flicker = value; OnPropertyChanged("Flicker"); }
        }
    }
}
