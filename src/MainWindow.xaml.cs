/*
 * Loads the window's markup and calls the view model locator's Cleanup when the window starts
 * closing; the drag query handler has an empty body.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using Telerik.Windows.Controls.DragDrop;
using MvvmLight2.ViewModel;

namespace MvvmLight2
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.Closing += (s, e) => ViewModelLocator.Cleanup();
        }

        private void TextBlock_DragQuery(object sender, DragDropQueryEventArgs e)
        {
        }
    }
}
