using System;
using System.Collections.Generic;
using System.Windows;
using IAV = Contracts.AddInViews;
using System.Windows.Controls;

namespace Precognition
{
    /// <summary>
    /// The AV2 AddIn entry point that provides the Precognition UI element to the host application.
    /// </summary>
    [System.AddIn.AddIn("Precognition", Version = "1.1.0.0",
        Publisher = "Example Instruments", Description = "Uses patterns, image layers, and analyte configuration to predict image output.")]
    public class ImagePlanner : IAV.IWpfAddIn
    {
        // this is a handle on the AV2 functions
        private static IAV.IHostObject _av2HostObject;

        /// <summary>
        /// AV2 host object handle for accessing the AV2 functions from anywhere
        /// </summary>
        public static IAV.IHostObject Av2HostObject
        {
            get { return _av2HostObject; }
        }

        /// <summary>
        /// A static instance of our AV2 AddIn class, set when the AddIn is initialized
        /// </summary>
        public static ImagePlanner Instance { get; private set; }

        public event Notify InitializeEvent;
        public event Notify ShutdownEvent;

        /// <summary>
        /// The primary UI object
        /// </summary>
        public ImagePlannerUI MainUIContainer = new ImagePlannerUI();

        /// <summary>
        /// Return a list of UI elements to be attached to AV2
        /// </summary>
        /// <returns></returns>
        public IList<FrameworkElement> GetAddInUis()
        {
            return new List<FrameworkElement> { MainUIContainer };
        }

        /// <summary>
        /// Return a list of _mainUIContainer tab names. If the above returns 2 controls for example this should
        /// return 2 names as well, otherwise the extra controls will get a default name appended to them.
        /// </summary>
        /// <returns></returns>
        public IList<string> GetUiNames()
        {
            return new List<string> { "Precognition" };
        }

        /// <summary>
        /// A static flag that indicates if AV2 is running or not
        /// </summary>
        public static bool IsInDebugMode
        {
            // A null host handle counts as debug mode. This is also true before Initialize has
            // run.
            get { return Av2HostObject == null; }
        }

        public void Initialize(IAV.IHostObject hostObj)
        {
            // Instance and the host handle are stored before InitializeEvent fires, so the UI
            // initializer can already reach them through the static members.
            Instance = this;
            _av2HostObject = hostObj;

            // The handler is added on every call. If Initialize runs twice, the UI initializer
            // runs twice and later shutdown handlers stack up.
            InitializeEvent += MainUIContainer.Instance_InitializeEvent;

            //Invokes the initializer defined in the UI (ImagePlannerUI.xaml.cs)
            if (InitializeEvent != null)
            {
                InitializeEvent();
            }

            // This is subscribed only inside Initialize. A Shutdown call before Initialize
            // notifies nothing.
            ShutdownEvent += MainUIContainer.Instance_ShutdownEvent;
        }

        public void Shutdown()
        {
            // Raising an event that has no subscribers would throw a NullReferenceException.
            if (ShutdownEvent != null)
            {
                ShutdownEvent();
            }
        }
    }
}
