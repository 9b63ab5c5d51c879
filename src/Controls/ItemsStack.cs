/*
 * Lays out a bindable collection as a plain stack of views. Each change of the source, the
 * template or the tap command rebuilds every child from scratch. An observable source also
 * triggers a rebuild on each collection change, and the handler moves from the old source to the
 * new one. CreateItemView is shared with ItemsWrap, so both controls resolve template selectors
 * the same way.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace GenshinCompanion.Core.Controls
{
    /// <summary>A stack of one view per item of <see cref="ItemsSource"/>, each made from <see cref="ItemTemplate"/>.</summary>
    public class ItemsStack : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsStack), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ItemsStack)bindable).OnItemsSourceChanged((IEnumerable)oldValue, (IEnumerable)newValue));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsStack), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ItemsStack)bindable).Rebuild());

        /// <summary>When set, a tap on an item's view runs it with the item.</summary>
        public static readonly BindableProperty ItemTappedCommandProperty =
            BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(ItemsStack), null,
                propertyChanged: (bindable, oldValue, newValue) => ((ItemsStack)bindable).Rebuild());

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

        public ICommand ItemTappedCommand
        {
            get => (ICommand)GetValue(ItemTappedCommandProperty);
            set => SetValue(ItemTappedCommandProperty, value);
        }

        private void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
        {
            // Unhooking the old source first stops a replaced collection from still rebuilding
            // this stack, and from keeping the stack alive through its handler.
            if (oldItems is INotifyCollectionChanged oldObservable) oldObservable.CollectionChanged -= OnCollectionChanged;
            if (newItems is INotifyCollectionChanged newObservable) newObservable.CollectionChanged += OnCollectionChanged;
            Rebuild();
        }

        /// <summary>
        /// Any change, even a single add, rebuilds the whole stack, so each change recreates every
        /// view.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => Rebuild();

        private void Rebuild()
        {
            // Clearing first means a null source or template leaves the stack empty rather than
            // showing stale views.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null) return;
            foreach (var item in ItemsSource)
            {
                var view = CreateItemView(ItemTemplate, item, this);
                // Each view gets its own recognizer, with its item as the parameter, so the
                // command learns which item was tapped.
                if (ItemTappedCommand != null) view.GestureRecognizers.Add(new TapGestureRecognizer { Command = ItemTappedCommand, CommandParameter = item });
                Children.Add(view);
            }
        }

        /// <summary>The view of one item: made from the template, or from the one its selector picks for the item.</summary>
        internal static View CreateItemView(DataTemplate itemTemplate, object item, BindableObject container)
        {
            // A selector picks a template per item, so one stack can mix templates. The container
            // is handed on for the selector to use.
            var template = itemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, container) : itemTemplate;
            var view = (View)template.CreateContent();
            view.BindingContext = item;
            return view;
        }
    }
}
