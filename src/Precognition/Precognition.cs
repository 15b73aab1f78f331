using Dialogs;
using LiveCharts;
using LiveCharts.Configurations;
using LiveCharts.Wpf;
using Microsoft.Win32;
using Precognition.Annotations;
using Precognition.Common;
using Precognition.ViewModels;
using System;
using System.AddIn;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;

namespace Precognition
{
    public delegate void Notify();  // delegate
    public enum InstrumentType { Agilent, Thermo, PerkinElmer };
    /// <summary>
    /// A pulse shape at time t, with its parameters passed as a variable-length array.
    /// </summary>
    public delegate double PulseFunction(double t, params double[] A);
}

namespace Precognition.Common
{
    /// <summary>
    /// Contract of an AddIn.
    /// Any data object that is passed across a remoting boundary must either
    /// derive from a [SerializableAttribute] System.Object or a MarshalByValueComponent.
    /// If we pass an object by value, and it has INotifyPropertyChanged, the object disconnects between the addin and the host
    /// Therefore, there is no INotifyPropertyChanged in this interface
    /// </summary>
    public interface IAddin
    {
        /// <summary>
        /// Read by the host to decide whether this add-in is loaded.
        /// </summary>
        bool LoadAddin { get; }
        string Name { get; set; }
        /// <summary>
        /// Returns the control the host shows for this add-in.
        /// </summary>
        UserControl GetUserControl();
        /// <summary>
        /// Called by the host when it starts up and when it shuts down the add-in.
        /// </summary>
        void Instance_InitializeEvent();
        void Instance_ShutdownEvent();
    }
}
