/*
 * Initializes MVVM Light's dispatcher helper once, before any App instance exists.
 */
using System.Windows;
using GalaSoft.MvvmLight.Threading;

namespace MvvmLight2
{
    public partial class App : Application
    {
        static App()
        {
            DispatcherHelper.Initialize();
        }
    }
}
