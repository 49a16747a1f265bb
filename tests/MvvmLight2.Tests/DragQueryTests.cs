/*
 * Each test runs WPF code on its own STA thread. The first builds the App and MainWindow, raises
 * DragQuery on the welcome text, and expects the view model's command to get those exact
 * arguments. It then expects a new main view model once the window is closed. The theory expects
 * DragDropQueryRoutedEventTrigger to pass the arguments once to its actions, or not at all for an
 * unknown event name.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using MvvmLight2.ViewModel;
using Telerik.Windows.Controls.DragDrop;
using Xunit;

namespace MvvmLight2.Tests
{
    public class DragQueryTests
    {
        [Fact]
        public void MainWindowShowsWelcomeSendsDragQueryToCommandAndCleansUpOnClose()
        {
            RunOnSta(() =>
            {
                App app = new App();
                DoEvents(); // runs the App's start-up before it has a StartupUri, so that it opens no second window
                app.InitializeComponent();
                // The Locator resource only exists after InitializeComponent has loaded the App's
                // resources.
                ViewModelLocator locator = (ViewModelLocator)app.Resources["Locator"];
                MainViewModel main = locator.Main;
                object received = null;
                // The real command opens a modal message box.
                main.Command = new RelayCommand<DragDropQueryEventArgs>(e => received = e, true);

                MainWindow window = new MainWindow();
                DoEvents(); // lets the window's bindings attach
                // The casts assume the window's content is a Grid whose first child is the welcome
                // TextBlock; any other layout throws InvalidCastException.
                TextBlock text = (TextBlock)((Grid)window.Content).Children[0];
                Assert.Equal("Welcome to MVVM Light", text.Text);

                DragDropQueryEventArgs args = new DragDropQueryEventArgs(RadDragAndDropManager.DragQueryEvent, new DragDropOptions { Source = text });
                text.RaiseEvent(args);
                // Same proves the command received the raised event object itself, not a converted
                // parameter.
                Assert.Same(args, received);

                window.Close();
                // Main returns a different instance only after ViewModelLocator.Cleanup has nulled
                // its static field, so this expects closing the window to run that cleanup.
                Assert.NotSame(main, locator.Main);
            });
        }

        /// <summary>
        /// The cases are: names set before attaching, names set after attaching, an event name that
        /// does not resolve, and a detach and re-attach that must still run the actions exactly
        /// once.
        /// </summary>
        [Theory]
        [InlineData(true, "DragQuery", true, false)]
        [InlineData(false, "DragQuery", true, false)]
        [InlineData(true, "NoSuchEvent", false, false)]
        [InlineData(true, "DragQuery", true, true)]
        public void TriggerRunsItsActionsOnTheNamedRoutedEvent(bool setBeforeAttach, string eventName, bool runs, bool reattach)
        {
            RunOnSta(() =>
            {
                TextBlock text = new TextBlock();
                RecordingAction action = new RecordingAction();
                DragDropQueryRoutedEventTrigger trigger = new DragDropQueryRoutedEventTrigger();
                trigger.Actions.Add(action);
                Action setNames = () =>
                {
                    trigger.EventOwnerType = typeof(RadDragAndDropManager);
                    trigger.EventName = eventName;
                };
                if (setBeforeAttach) setNames();
                Interaction.GetTriggers(text).Add(trigger);
                if (!setBeforeAttach) setNames();
                if (reattach)
                {
                    Interaction.GetTriggers(text).Remove(trigger);
                    Interaction.GetTriggers(text).Add(trigger);
                }

                DragDropQueryEventArgs args = new DragDropQueryEventArgs(RadDragAndDropManager.DragQueryEvent, new DragDropOptions { Source = text });
                text.RaiseEvent(args);
                // When the actions should not run, the action keeps its default null parameter and
                // zero count.
                Assert.Same(runs ? args : null, action.Parameter);
                Assert.Equal(runs ? 1 : 0, action.Count);
            });
        }

        /// <summary>
        /// Keeps the last parameter it was invoked with and the number of invocations, so a
        /// double-registered handler shows as a count of 2.
        /// </summary>
        private class RecordingAction : TriggerAction<DependencyObject>
        {
            public object Parameter;
            public int Count;

            protected override void Invoke(object parameter)
            {
                Parameter = parameter;
                Count++;
            }
        }

        private static void DoEvents()
        {
            // The empty callback is queued at Background priority and waited for, so work pending
            // at higher priorities, such as data binding and Loaded, runs first.
            Dispatcher.CurrentDispatcher.Invoke(() => { }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Runs the body on an STA thread, as WPF needs, and rethrows what it throws.
        /// </summary>
        private static void RunOnSta(Action body)
        {
            Exception error = null;
            // The closure writes error on the worker thread, and Join makes that write visible
            // before it is read below.
            Thread thread = new Thread(() =>
            {
                try { body(); }
                catch (Exception e) { error = e; }
            });
            // This must come before Start; WPF objects need an STA thread and fail to construct on
            // an MTA one.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                // ExceptionDispatchInfo rethrows with the original stack trace, so an assertion
                // failure points at the failing line inside body.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }
    }
}
