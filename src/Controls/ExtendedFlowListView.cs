/*
 * A flow list with two constructors: a plain one, and one through which XAML passes the list's
 * caching strategy on to the base.
 */
using DLToolkit.Forms.Controls;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>The app's flow list.</summary>
    public class ExtendedFlowListView : FlowListView
    {
        public ExtendedFlowListView()
        {
        }

        public ExtendedFlowListView([Parameter("CachingStrategy")] ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
        {
        }
    }
}
