/*
 * Shows startup timing and forwards state-change commands. On load, the window subtracts the start
 * time stored in the application domain under "date" by the App constructor, and shows the
 * difference in milliseconds. ChangeState hands a non-empty string command parameter to
 * VisualStateManager as the state name for mainControl.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.JustTrace.DemoProfilee
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
        }

        void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            DateTime now = DateTime.Now;
            DateTime date = (DateTime)AppDomain.CurrentDomain.GetData("date");
            // For example, a start at 10:00:00.000 and a load at 10:00:01.250 gives "time=1250".
            this.lblTime.Content = "time=" + now.Subtract(date).TotalMilliseconds;
        }

        private void ChangeState(object sender, ExecutedRoutedEventArgs e)
        {
            string state = e.Parameter as string;
            // Null, empty and non-string parameters are left unhandled, so the command can still
            // reach other handlers.
            if(string.IsNullOrEmpty(state))
            {
                return;
            }
            VisualStateManager.GoToState(this.mainControl, state, false);
            e.Handled = true;
        }

        public override void EndInit()
        {
            base.EndInit();
        }
    }
}
