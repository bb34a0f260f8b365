/*
 * One named visual state, held as an observable list of storyboards started together.
 */
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;

namespace Telerik.JustTrace.DemoProfilee
{
    public class VisualState : ObservableCollection<Storyboard>
    {
        #region Constructors (1) 

        public VisualState()
        {
        }

        #endregion Constructors 
    }
}
