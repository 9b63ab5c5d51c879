// Stands in for DLToolkit's FlowListView: a ListView that lays its items out in rows of columns.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>How the items of a row that is not full share the row's width: the app uses None (each keeps its column).</summary>
    public enum FlowColumnExpand { None }

    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView), null,
                propertyChanged: (b, o, n) => ((FlowListView)b).OnFlowItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null,
                propertyChanged: (b, o, n) => ((FlowListView)b).RebuildRows());

        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 0,
                propertyChanged: (b, o, n) => ((FlowListView)b).RebuildRows());

        public static readonly BindableProperty FlowColumnMinWidthProperty =
            BindableProperty.Create(nameof(FlowColumnMinWidth), typeof(double), typeof(FlowListView), 50d,
                propertyChanged: (b, o, n) => ((FlowListView)b).RebuildRows());

        public static readonly BindableProperty FlowColumnExpandProperty =
            BindableProperty.Create(nameof(FlowColumnExpand), typeof(FlowColumnExpand), typeof(FlowListView), FlowColumnExpand.None);

        private int _columnCount;

        public FlowListView()
            : this(ListViewCachingStrategy.RetainElement)
        {
        }

        public FlowListView(ListViewCachingStrategy cachingStrategy)
            : base(cachingStrategy)
        {
            ItemTemplate = new DataTemplate(() => new FlowRowCell(this));
            RebuildRows();
        }

        public IEnumerable FlowItemsSource
        {
            get => (IEnumerable)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        /// <summary>Columns per row; 0 derives them from the width and FlowColumnMinWidth.</summary>
        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public double FlowColumnMinWidth
        {
            get => (double)GetValue(FlowColumnMinWidthProperty);
            set => SetValue(FlowColumnMinWidthProperty, value);
        }

        public FlowColumnExpand FlowColumnExpand
        {
            get => (FlowColumnExpand)GetValue(FlowColumnExpandProperty);
            set => SetValue(FlowColumnExpandProperty, value);
        }

        /// <summary>The number of columns the rows are currently laid out in.</summary>
        internal int ColumnCount => _columnCount;

        /// <summary>Scrolls to the row that holds the item.</summary>
        public void FlowScrollTo(object item, ScrollToPosition position, bool animated)
        {
            if (!(ItemsSource is IEnumerable<List<object>> rows)) return;
            var row = rows.FirstOrDefault(r => r.Any(i => Equals(i, item)));
            if (row != null) ScrollTo(row, position, animated);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (ComputeColumnCount() != _columnCount) RebuildRows();
        }

        private int ComputeColumnCount()
        {
            if (FlowColumnCount > 0) return FlowColumnCount;
            if (Width <= 0 || FlowColumnMinWidth <= 0) return 1;
            return Math.Max(1, (int)Math.Floor(Width / FlowColumnMinWidth));
        }

        private void OnFlowItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldNotifier) oldNotifier.CollectionChanged -= OnFlowItemsCollectionChanged;
            if (newSource is INotifyCollectionChanged newNotifier) newNotifier.CollectionChanged += OnFlowItemsCollectionChanged;
            RebuildRows();
        }

        private void OnFlowItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => RebuildRows();

        /// <summary>
        /// Groups the items into rows of the current column count and hands them to the ListView; with grouping
        /// enabled each item of FlowItemsSource is a group, whose rows keep the group's Key for its header.
        /// </summary>
        private void RebuildRows()
        {
            _columnCount = ComputeColumnCount();
            var source = FlowItemsSource?.Cast<object>().ToList() ?? new List<object>();
            ItemsSource = IsGroupingEnabled
                ? source.Select(g => new FlowGroup(Rows((IEnumerable)g)) { Key = g.GetType().GetProperty("Key")?.GetValue(g) }).ToList()
                : (IEnumerable)Rows(source);
        }

        private List<List<object>> Rows(IEnumerable items)
        {
            var rows = new List<List<object>>();
            List<object> row = null;
            foreach (var item in items.Cast<object>().ToList())
            {
                if (row == null || row.Count == _columnCount)
                {
                    row = new List<object>(_columnCount);
                    rows.Add(row);
                }
                row.Add(item);
            }
            return rows;
        }

        /// <summary>Creates the view of one column for the item.</summary>
        internal View CreateColumnView(object item)
        {
            var view = (View)FlowColumnTemplate.CreateContent();
            view.BindingContext = item;
            return view;
        }
    }

    /// <summary>The rows of one group; the group header is bound to it.</summary>
    public class FlowGroup : List<List<object>>
    {
        public FlowGroup(IEnumerable<List<object>> rows) : base(rows)
        {
        }

        public object Key { get; set; }
    }

    /// <summary>One row of a FlowListView: a grid with a column per slot, each holding an item's view.</summary>
    internal class FlowRowCell : ViewCell
    {
        private readonly FlowListView _owner;

        public FlowRowCell(FlowListView owner)
        {
            _owner = owner;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var items = BindingContext as IList<object> ?? new List<object>();
            var columns = Math.Max(1, _owner.ColumnCount);

            var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0, Padding = 0 };
            for (var i = 0; i < columns; i++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            for (var i = 0; i < items.Count; i++)
            {
                var view = _owner.CreateColumnView(items[i]);
                Grid.SetColumn(view, i);
                grid.Children.Add(view);
            }
            View = grid;
        }
    }
}
