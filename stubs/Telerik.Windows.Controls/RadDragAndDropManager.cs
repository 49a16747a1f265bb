// Stand-in for Telerik UI for WPF's drag-and-drop manager, which no registry serves.
// Only what this project uses: the DragQuery event, raised when a drag starts on an AllowDrag element.
using System;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls.DragDrop
{
    public static class RadDragAndDropManager
    {
        public static readonly RoutedEvent DragQueryEvent = EventManager.RegisterRoutedEvent(
            "DragQuery", RoutingStrategy.Bubble, typeof(EventHandler<DragDropQueryEventArgs>), typeof(RadDragAndDropManager));

        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.RegisterAttached(
            "AllowDrag", typeof(bool), typeof(RadDragAndDropManager), new PropertyMetadata(false, OnAllowDragChanged));

        // Set by a left-button press on a drag source, cleared by the next mouse move.
        private static readonly DependencyProperty PressedProperty = DependencyProperty.RegisterAttached(
            "Pressed", typeof(bool), typeof(RadDragAndDropManager), new PropertyMetadata(false));

        public static void AddDragQueryHandler(UIElement element, EventHandler<DragDropQueryEventArgs> handler)
        {
            element.AddHandler(DragQueryEvent, handler);
        }

        public static void SetAllowDrag(UIElement element, bool value)
        {
            element.SetValue(AllowDragProperty, value);
        }

        private static void OnAllowDragChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= OnMouseDown;
            element.PreviewMouseMove -= OnMouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += OnMouseDown;
                element.PreviewMouseMove += OnMouseMove;
            }
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)sender).SetValue(PressedProperty, true);
        }

        /// <summary>
        /// Raises DragQuery on the first mouse move after a left press inside the element, with no
        /// distance threshold. Telerik's manager instead waits until the pointer has passed its
        /// drag-start threshold.
        /// </summary>
        private static void OnMouseMove(object sender, MouseEventArgs e)
        {
            UIElement element = (UIElement)sender;
            if ((bool)element.GetValue(PressedProperty))
            {
                element.ClearValue(PressedProperty);
                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    element.RaiseEvent(new DragDropQueryEventArgs(DragQueryEvent, new DragDropOptions { Source = element }));
                }
            }
        }
    }

    public class DragDropOptions
    {
        public UIElement Source { get; set; }
    }

    public class DragDropEventArgs : RoutedEventArgs
    {
        public DragDropEventArgs(RoutedEvent routedEvent, DragDropOptions options) : base(routedEvent)
        {
            Options = options;
        }

        public DragDropOptions Options { get; private set; }
    }

    public class DragDropQueryEventArgs : DragDropEventArgs
    {
        public DragDropQueryEventArgs(RoutedEvent routedEvent, DragDropOptions options) : base(routedEvent, options)
        {
        }
    }
}
