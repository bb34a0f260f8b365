using System;
using System.Windows;

namespace Telerik.JustTrace.DemoProfilee
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // Launch time stored here is read back by MainWindow on load to show startup duration.
            AppDomain.CurrentDomain.SetData("date", DateTime.Now);
        }
    }
}
