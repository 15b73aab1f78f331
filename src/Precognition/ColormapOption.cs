using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Precognition.ViewModels;

namespace Precognition
{
    /// <summary>
    /// A class that can designate a colormap name and associated image 
    /// </summary>
    public class ColormapOption : ViewModelBase
    {
        /// <summary>
        /// These auto-properties raise no change notification, so set them before a view binds to
        /// them.
        /// </summary>
        public string Name { get; set; }
        public System.Windows.Media.ImageSource Picture { get; set; }
    }
}
