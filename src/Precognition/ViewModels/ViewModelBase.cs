using System.ComponentModel;

namespace Precognition.ViewModels
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged with the name a setter passes in.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
