/*
 * Lets an Interactivity trigger run its actions when a routed event is raised on the attached
 * element, with the event picked by owner type and name. Attaching, or changing either property,
 * looks the event up through EventManager and adds a handler built by reflection; detaching
 * removes it. The added event and handler are kept in fields so that the next subscription can
 * remove the earlier one first. The two subclasses at the end fix the argument type to Telerik's
 * drag-drop query and drag-drop event arguments.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Telerik.Windows.Controls.DragDrop;

namespace MvvmLight2 
{
    public class RoutedEventTrigger<T> : EventTriggerBase<FrameworkElement> where T : RoutedEventArgs
    {
        public static readonly DependencyProperty EventOwnerTypeProperty =
            DependencyProperty.Register("EventOwnerType", typeof(Type), typeof(RoutedEventTrigger<T>), new PropertyMetadata(null, OnEventOwnerTypeChanged));

        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(RoutedEventTrigger<T>), new UIPropertyMetadata(null, OnEventNameChanged));

        public Type EventOwnerType
        {
            get { return (Type)GetValue(EventOwnerTypeProperty); }
            set { SetValue(EventOwnerTypeProperty, value); }
        }

        private static void OnEventOwnerTypeChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            RoutedEventTrigger<T> eventTrigger = o as RoutedEventTrigger<T>;
            // A subscription happens only once both EventName and EventOwnerType are set. Each
            // later change of either property replaces the handler.
            if ((eventTrigger != null) && eventTrigger.CanSubscribeToEvent()) 
            {
                eventTrigger.SubscribeToEvent();
            }
        }

        protected override string GetEventName()
        {
            return EventName;
        }
        
        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        private static void OnEventNameChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            RoutedEventTrigger<T> eventTrigger = o as RoutedEventTrigger<T>;
            if ((eventTrigger != null) && eventTrigger.CanSubscribeToEvent()) 
            {
                eventTrigger.SubscribeToEvent();
            }
        }

        /// <summary>
        /// Properties set before attaching see no UIElement yet and add nothing, so the
        /// subscription is tried again here.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            if (CanSubscribeToEvent())
            {
                SubscribeToEvent();
            }
        }

        protected override void OnDetaching()
        {
            // Runs before base.OnDetaching, while AssociatedObject still refers to the element
            // that holds the handler.
            UnsubscribeFromEvent();
            base.OnDetaching();
        }

        private bool CanSubscribeToEvent()
        {
            return (EventName != null)
                     && (EventOwnerType != null);
        }

        /// <summary>
        /// Kept so that RemoveHandler gets the same event and delegate instance that were added.
        /// </summary>
        private RoutedEvent subscribedEvent;
        private Delegate subscribedHandler;

        private void UnsubscribeFromEvent()
        {
            // With no recorded subscription, this does nothing, so calling it before any subscribe
            // or twice in a row is harmless.
            if (subscribedEvent != null)
            {
                ((UIElement)this.AssociatedObject).RemoveHandler(subscribedEvent, subscribedHandler);
                subscribedEvent = null;
            }
        }

        protected virtual void SubscribeToEvent()
        {
            UnsubscribeFromEvent();

            // Only events registered on EventOwnerType itself are searched, matched by exact,
            // case-sensitive name. If nothing matches, no handler is added.
            RoutedEvent routedEvent = EventManager.GetRoutedEventsForOwner(EventOwnerType)
                                         .Where(c => c.Name == EventName).FirstOrDefault();
            if (routedEvent != null)
            {
                // Binds OnEventInvoked by name, so the event's handler type must accept an object
                // and a T; if it does not, CreateDelegate throws.
                Delegate handler = Delegate.CreateDelegate(routedEvent.HandlerType, this, "OnEventInvoked");

                // If the associated object is not a UIElement, nothing is added and
                // subscribedEvent stays null from the earlier unsubscribe.
                if (this.AssociatedObject is UIElement)
                {
                    ((UIElement)this.AssociatedObject).AddHandler(routedEvent, handler);
                    subscribedEvent = routedEvent;
                    subscribedHandler = handler;
                }
            }
        }

        /// <summary>
        /// Hands the raw event arguments to the trigger's actions as their parameter.
        /// </summary>
        protected virtual void OnEventInvoked(object o, T args)
        {
            InvokeActions(args);
        }
    }

    public class DragDropQueryRoutedEventTrigger : RoutedEventTrigger<DragDropQueryEventArgs> { }
    public class DragDropRoutedEventTrigger : RoutedEventTrigger<DragDropEventArgs> { }
}
