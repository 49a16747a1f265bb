using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using Telerik.Windows.Controls.DragDrop;

namespace MvvmLight2.ViewModel
{
    /// <summary>
    /// This class contains properties that the main View can data bind to.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Gets the welcome text.
        /// </summary>
        public string Welcome
        {
            get
            {
                return "Welcome to MVVM Light";
            }
        }

        private RelayCommand<DragDropQueryEventArgs> _Command;
        public RelayCommand<DragDropQueryEventArgs> Command 
        {
            get { return _Command; }
            set { _Command = value; }
        }

        /// <summary>
        /// Initializes a new instance of the MainViewModel class.
        /// </summary>
        public MainViewModel()
        {
            // In design mode no command is created, so Command stays null in the designer.
            if (!base.IsInDesignMode)
            {
                this.Command = new RelayCommand<DragDropQueryEventArgs>(ShowDragSource, CanShowDragSource);
            }
        }

        /// <summary>
        /// Shows the drag source from the query options. A null argument would throw here.
        /// </summary>
        private static void ShowDragSource(DragDropQueryEventArgs e)
        {
            MessageBox.Show("Command Invoked! Drag Source: " + e.Options.Source);
        }

        /// <summary>
        /// The command can always execute, whatever the drag query holds.
        /// </summary>
        private static bool CanShowDragSource(DragDropQueryEventArgs e)
        {
            return true;
        }
    }
}
