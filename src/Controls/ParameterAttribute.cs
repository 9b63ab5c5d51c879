using System;

namespace Xamarin.Forms
{
    /// <summary>
    /// Names the XAML attribute a constructor parameter takes (XamlC matches the attribute by this
    /// full name; Xamarin.Forms' own is internal), so the page XAML can set
    /// <c>CachingStrategy</c> on <see cref="GenshinCompanion.Core.Controls.ExtendedFlowListView"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    internal sealed class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
