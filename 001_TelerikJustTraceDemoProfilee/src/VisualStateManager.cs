/*
 * Drives named visual states through an attached VisualStatesCollection property. GoToState finds
 * the target and its direct visual children that carry a collection. For each one, it either stops
 * every storyboard in every state or starts the storyboards listed under the requested state name.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.JustTrace.DemoProfilee
{
    public class VisualStateManager : DependencyObject
    {
        public static readonly DependencyProperty VisualStatesProperty = DependencyProperty.RegisterAttached("VisualStates", typeof(VisualStatesCollection), typeof(VisualStateManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, VisualStatesPropertyChanged));

        public static void SetVisualStates(DependencyObject element, VisualStatesCollection value)
        {
            element.SetValue(VisualStatesProperty, value);
        }

        public static VisualStatesCollection GetVisualStates(DependencyObject element)
        {
            // A null element yields null instead of throwing.
            if (element == null) { return null; }
            return (VisualStatesCollection)element.GetValue(VisualStatesProperty);
        }

        static void VisualStatesPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Only the target and its immediate children are affected; deeper descendants are not
        /// searched.
        /// </summary>
        public static void GoToState(FrameworkElement target, string targetState, bool useTransitions)
        {
            VisualStatesCollection visualStates;
            foreach (FrameworkElement realTarget in GetTargets(target))
            {
                visualStates = GetVisualStates(realTarget);
                // "Stop" is matched case-insensitively, so "stop" or "STOP" also halts everything.
                // Because "Stop" is intercepted here, a state with that name can never be started.
                if (string.Compare(targetState, "Stop", true) == 0)
                {
                    StopAllStoryboards(realTarget, visualStates);
                }
                else
                {
                    RunStoryboard(realTarget, targetState, visualStates);
                }
            }
        }

        /// <summary>
        /// Lazily yields the target first, if it has a collection. It then yields each direct
        /// visual child that is a FrameworkElement with a non-null collection. Because of this,
        /// GoToState never receives an element whose collection is null.
        /// </summary>
        static IEnumerable<FrameworkElement> GetTargets(FrameworkElement target)
        {
            VisualStatesCollection visualStates = GetVisualStates(target);
            if (visualStates != null)
            {
                yield return target;
            }
            int childrenCount = VisualTreeHelper.GetChildrenCount(target);
            FrameworkElement child;
            for (int i = 0; i < childrenCount; i++)
            {
                child = VisualTreeHelper.GetChild(target, i) as FrameworkElement;
                if (child != null && GetVisualStates(child) != null)
                {
                    yield return child;
                }
            }
        }

        static void RunStoryboard(FrameworkElement target, string targetState, VisualStatesCollection visualStates)
        {
            VisualState visualState = null;
            if (visualStates == null) { return; }
            // Unknown state names are ignored silently; the dictionary lookup is case-sensitive.
            if (!visualStates.TryGetValue(targetState, out visualState)) { return; }
            foreach (System.Windows.Media.Animation.Storyboard storyBoard in visualState)
            {
                if (storyBoard != null)
                {
                    // Passing true makes the storyboard controllable, which the later Stop(target)
                    // call needs in order to halt it.
                    storyBoard.Begin(target, true);
                }
            }
        }

        /// <summary>
        /// Stops storyboards from every state, not just the one most recently started.
        /// </summary>
        static void StopAllStoryboards(FrameworkElement target, Dictionary<string, VisualState> visualStates)
        {
            foreach (KeyValuePair<string, VisualState> kvp in visualStates)
            {
                foreach (System.Windows.Media.Animation.Storyboard storyBoard in kvp.Value)
                {
                    if (storyBoard != null)
                    {
                        storyBoard.Stop(target);
                    }
                }
            }
        }
    }
}
