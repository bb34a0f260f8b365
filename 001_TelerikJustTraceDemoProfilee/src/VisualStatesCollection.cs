/*
 * Maps state names to storyboard lists, with case-sensitive default key comparison.
 */
using System.Collections.Generic;

namespace Telerik.JustTrace.DemoProfilee
{
    public class VisualStatesCollection : Dictionary<string, VisualState>
    {
        public VisualStatesCollection()
        {
        }
    }
}
