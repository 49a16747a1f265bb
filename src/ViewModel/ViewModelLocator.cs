namespace MvvmLight2.ViewModel
{
    /// <summary>
    /// This class holds the application's view models and hands them to the views.
    /// </summary>
    public class ViewModelLocator
    {
        private static MainViewModel _main;

        /// <summary>
        /// Gets the main view model, created on first use.
        /// </summary>
        public MainViewModel Main
        {
            get
            {
                if (_main == null)
                {
                    _main = new MainViewModel();
                }
                return _main;
            }
        }

        /// <summary>
        /// Cleans up the main view model and drops it, so that the next Main is a new one.
        /// </summary>
        public static void Cleanup()
        {
            if (_main != null)
            {
                _main.Cleanup();
                _main = null;
            }
        }
    }
}
