/*
 * Lays out a bindable collection as wrapped views, building each one with ItemsStack's
 * CreateItemView. Unlike ItemsStack, it has no tap command and does not watch the collection for
 * changes. Only a new source or a new template rebuilds it, so items added later to the same
 * collection do not appear.
 */
using System.Collections;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>A wrap layout of one view per item of <see cref="ItemsSource"/>, each made from <see cref="ItemTemplate"/> (or the template its selector picks).</summary>
    public class ItemsWrap : WrapLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsWrap), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ItemsWrap)bindable).Rebuild());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsWrap), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ItemsWrap)bindable).Rebuild());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        private void Rebuild()
        {
            // Every rebuild discards all current views. With no source or no template, the layout
            // stays empty.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null) return;
            foreach (var item in ItemsSource) Children.Add(ItemsStack.CreateItemView(ItemTemplate, item, this));
        }
    }
}
