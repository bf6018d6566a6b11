/*
 * Forwards `ListChanged` events from `IBindingList` sources to `IWeakEventListener` objects
 * through WPF's weak event pattern, so a list does not hold its listeners strongly. Callers
 * register through the static `AddListener` and `RemoveListener`. The base manager calls
 * `StartListening` and `StopListening` to attach and detach this manager's own handler on each
 * list. That handler passes each event on with `DeliverEvent`.
 */
using System.ComponentModel;
using System.Windows;

namespace Telerik.Windows.Controls.Core.Data
{
    internal class BindingListChangedEventManager : WeakEventManager
    {
        protected override void StartListening(object source)
        {
            (source as IBindingList).ListChanged += BindingListChangedEventManager_ListChanged;
        }

        protected override void StopListening(object source)
        {
            (source as IBindingList).ListChanged -= BindingListChangedEventManager_ListChanged;
        }

        private void BindingListChangedEventManager_ListChanged(object sender, ListChangedEventArgs e)
        {
            DeliverEvent(sender, e);
        }

        public static void AddListener(IBindingList bindingList, IWeakEventListener listener)
        {
            Instance.ProtectedAddListener(bindingList, listener);
        }

        public static void RemoveListener(IBindingList bindingList, IWeakEventListener listener)
        {
            Instance.ProtectedRemoveListener(bindingList, listener);
        }

        /// <summary>
        /// The first access creates the manager and registers it with `SetCurrentManager`, so later
        /// `AddListener` and `RemoveListener` calls get that same instance instead of building a
        /// new one.
        /// </summary>
        private static BindingListChangedEventManager Instance
    	{
    		get
    		{
                var managerType = typeof(BindingListChangedEventManager);

                var result = (BindingListChangedEventManager)GetCurrentManager(managerType);
    
    			if (result == null)
    			{
                    result = new BindingListChangedEventManager();
                    SetCurrentManager(managerType, result);
    			}

    			return result;
    		}
    	}
    }
}
