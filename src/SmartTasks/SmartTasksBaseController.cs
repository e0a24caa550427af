using System;
using Foundation;
using Gotham_Common;
using HPResourceInstance.Abstractions;
using IXVEVO.ExtensionsVm.SmartTasks;

namespace SmartTasks
{
    /// <summary>
    /// The base of the Smart Tasks page's sides: the page's view model, whether it is the master
    /// (the list) or the detail side, and the events it raises to the page.
    /// </summary>
    public class SmartTasksBaseController : BaseViewController
    {
        protected readonly IResourceInstance _resourceInstance = ResourceModule.GetRegisteredInstance(ResourceModuleId.SmartTasks);
        protected readonly string _offString = ResourceModule.GetRegisteredInstance(ResourceModuleId.SmartTasks).GetString("Off.Text");
        protected readonly string _onString = ResourceModule.GetRegisteredInstance(ResourceModuleId.SmartTasks).GetString("On.Text");

        public SmartTasksBaseController()
        {
        }

        public SmartTasksBaseController(IntPtr handle) : base(handle)
        {
        }

        public SmartTasksBaseController(NSCoder coder) : base(coder)
        {
        }

        public SmartTasksBaseController(string nibName, NSBundle bundle) : base(nibName, bundle)
        {
        }

        public SmartTasksMainViewModel VM { get; set; }

        public bool IsMaster { get; set; }

        public bool IsDetail { get; set; }

        /// <summary>
        /// Raised with the event, whether the master raised it, its value and a parameter.
        /// </summary>
        public event Action<SmartTasksViewEvent, bool, bool, object> SmartTasksEvent;

        public void RaiseSmartTasksEvent(SmartTasksViewEvent viewEvent, bool fromMaster, bool value, object param)
        {
            SmartTasksEvent?.Invoke(viewEvent, fromMaster, value, param);
        }
    }
}
