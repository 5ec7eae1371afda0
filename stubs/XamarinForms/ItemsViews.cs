// Stand-in for Xamarin.Forms (DataTemplate, ListView, cells, TableView), written from the program's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class ElementTemplate
    {
        private readonly Func<object> _loadTemplate;

        internal ElementTemplate()
        {
        }

        /// <summary>
        /// A null type is accepted here and fails only when CreateContent calls
        /// Activator.CreateInstance. Xamarin.Forms throws ArgumentNullException in this constructor
        /// instead.
        /// </summary>
        internal ElementTemplate(Type type) : this(() => Activator.CreateInstance(type))
        {
        }

        internal ElementTemplate(Func<object> loadTemplate)
        {
            _loadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));
        }

        public virtual object CreateContent()
        {
            if (_loadTemplate == null)
            {
                throw new InvalidOperationException("The template has nothing to make.");
            }
            return _loadTemplate();
        }
    }

    /// <summary>Makes the content of a row (a cell or a view) for an item.</summary>
    public class DataTemplate : ElementTemplate
    {
        private readonly Dictionary<BindableProperty, BindingBase> _bindings = new Dictionary<BindableProperty, BindingBase>();
        private readonly Dictionary<BindableProperty, object> _values = new Dictionary<BindableProperty, object>();

        public DataTemplate()
        {
        }

        public DataTemplate(Type type) : base(type)
        {
        }

        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate)
        {
        }

        public void SetBinding(BindableProperty property, BindingBase binding)
        {
            _bindings[property] = binding;
        }

        public void SetValue(BindableProperty property, object value)
        {
            _values[property] = value;
        }

        public override object CreateContent()
        {
            object content = base.CreateContent();
            if (content is BindableObject bindable)
            {
                foreach (var pair in _values)
                {
                    bindable.SetValue(pair.Key, pair.Value);
                }
                foreach (var pair in _bindings)
                {
                    bindable.SetBinding(pair.Key, pair.Value);
                }
            }
            return content;
        }

        internal virtual DataTemplate SelectTemplateCore(object item, BindableObject container)
        {
            return this;
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            DataTemplate template = OnSelectTemplate(item, container);
            if (template is DataTemplateSelector)
            {
                throw new NotSupportedException("A DataTemplateSelector may not return another DataTemplateSelector.");
            }
            return template;
        }

        internal override DataTemplate SelectTemplateCore(object item, BindableObject container)
        {
            return SelectTemplate(item, container);
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    /// <summary>A row of a list or table.</summary>
    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);

        private double _height = -1;

        public event EventHandler Tapped;
        public event EventHandler Appearing;
        public event EventHandler Disappearing;

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged(nameof(Height));
            }
        }

        public void SendAppearing()
        {
            OnAppearing();
        }

        public void SendDisappearing()
        {
            OnDisappearing();
        }

        /// <summary>What a tap on the row does.</summary>
        public void SendTapped()
        {
            if (IsEnabled)
            {
                OnTapped();
            }
        }

        protected virtual void OnAppearing()
        {
            Appearing?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnDisappearing()
        {
            Disappearing?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnTapped()
        {
            Tapped?.Invoke(this, EventArgs.Empty);
        }
    }

    [ContentProperty("View")]
    public class ViewCell : Cell
    {
        private View _view;

        public View View
        {
            get { return _view; }
            set
            {
                if (_view == value)
                {
                    return;
                }
                OnPropertyChanging(nameof(View));
                RemoveLogicalChild(_view);
                _view = value;
                AddLogicalChild(value);
                OnPropertyChanged(nameof(View));
            }
        }
    }

    public class TextCell : Cell
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextCell), null);
        public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(TextCell), null);
        /// <summary>
        /// In this stub, setting a command never touches IsEnabled. In Xamarin.Forms, TextCell
        /// follows the command's CanExecute and CanExecuteChanged and disables the cell when the
        /// command cannot run.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TextCell), null);
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TextCell), null);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Detail
        {
            get { return (string)GetValue(DetailProperty); }
            set { SetValue(DetailProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnTapped()
        {
            base.OnTapped();
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }

    /// <summary>A view whose rows are made from ItemTemplate over ItemsSource, and remade when the source's collection changes.</summary>
    public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).RebuildRows());

        private readonly List<TVisual> _rows = new List<TVisual>();
        private readonly List<object> _rowItems = new List<object>();

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>The rows made for the items, in order.</summary>
        public IReadOnlyList<TVisual> Rows
        {
            get { return _rows; }
        }

        /// <summary>The item of each row, in order.</summary>
        public IReadOnlyList<object> RowItems
        {
            get { return _rowItems; }
        }

        protected abstract TVisual CreateDefault(object item);

        protected virtual void SetupContent(TVisual content, int index)
        {
        }

        protected virtual void UnhookContent(TVisual content)
        {
        }

        /// <summary>
        /// Every row is thrown away and made again, with new row objects, on each ItemsSource,
        /// ItemTemplate or collection change, whatever the change's action. For a ListView, each
        /// rebuilt row also gets Appearing again. Xamarin.Forms makes rows lazily through its
        /// templated items list and applies each collection change by its action.
        /// </summary>
        protected void RebuildRows()
        {
            foreach (TVisual row in _rows)
            {
                UnhookContent(row);
                RemoveLogicalChild(row as Element);
            }
            _rows.Clear();
            _rowItems.Clear();
            if (ItemsSource == null)
            {
                return;
            }
            int index = 0;
            foreach (object item in ItemsSource)
            {
                TVisual row = CreateRow(item);
                _rows.Add(row);
                _rowItems.Add(item);
                AddLogicalChild(row as Element);
                row.BindingContext = item;
                SetupContent(row, index++);
            }
        }

        private TVisual CreateRow(object item)
        {
            if (ItemTemplate == null)
            {
                return CreateDefault(item);
            }
            object content = ItemTemplate.SelectTemplateCore(item, this).CreateContent();
            if (content is TVisual visual)
            {
                return visual;
            }
            if (content is View view && typeof(TVisual).IsAssignableFrom(typeof(ViewCell)))
            {
                return (TVisual)(object)new ViewCell { View = view };
            }
            throw new InvalidOperationException("The item template made a " + content?.GetType().Name + ", not a " + typeof(TVisual).Name + ".");
        }

        private void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (oldSource is INotifyCollectionChanged oldChanging)
            {
                oldChanging.CollectionChanged -= OnCollectionChanged;
            }
            if (newSource is INotifyCollectionChanged newChanging)
            {
                newChanging.CollectionChanged += OnCollectionChanged;
            }
            RebuildRows();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildRows();
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public ItemTappedEventArgs(object group, object item, int itemIndex = -1)
        {
            Group = group;
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Group { get; }
        public object Item { get; }
        public int ItemIndex { get; }
    }

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object selectedItem, int selectedItemIndex = -1)
        {
            SelectedItem = selectedItem;
            SelectedItemIndex = selectedItemIndex;
        }

        public object SelectedItem { get; }
        public int SelectedItemIndex { get; }
    }

    public class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(ListView), null, BindingMode.OneWayToSource,
            propertyChanged: (b, o, n) => ((ListView)b).OnSelectedItemChanged(n));
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(ListView), -1);
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty IsRefreshingProperty = BindableProperty.Create(nameof(IsRefreshing), typeof(bool), typeof(ListView), false, BindingMode.TwoWay);
        public static readonly BindableProperty RefreshCommandProperty = BindableProperty.Create(nameof(RefreshCommand), typeof(ICommand), typeof(ListView), null);

        public event EventHandler<ItemTappedEventArgs> ItemTapped;
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler Refreshing;

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public int RowHeight
        {
            get { return (int)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        public bool HasUnevenRows
        {
            get { return (bool)GetValue(HasUnevenRowsProperty); }
            set { SetValue(HasUnevenRowsProperty, value); }
        }

        public bool IsRefreshing
        {
            get { return (bool)GetValue(IsRefreshingProperty); }
            set { SetValue(IsRefreshingProperty, value); }
        }

        public ICommand RefreshCommand
        {
            get { return (ICommand)GetValue(RefreshCommandProperty); }
            set { SetValue(RefreshCommandProperty, value); }
        }

        public void BeginRefresh()
        {
            // Nothing here blocks the refresh when pull-to-refresh is off or the command cannot
            // execute. Xamarin.Forms's BeginRefresh returns at once when refreshing is not
            // allowed.
            SetValueKeepingBindings(IsRefreshingProperty, true);
            Refreshing?.Invoke(this, EventArgs.Empty);
            if (RefreshCommand != null && RefreshCommand.CanExecute(null))
            {
                RefreshCommand.Execute(null);
            }
        }

        public void EndRefresh()
        {
            SetValueKeepingBindings(IsRefreshingProperty, false);
        }

        /// <summary>What a tap on the row at <paramref name="index"/> does: the row's own tap, the selection, then ItemTapped.</summary>
        public void NotifyRowTapped(int index)
        {
            if (index < 0 || index >= Rows.Count || !IsEnabled)
            {
                return;
            }
            object item = RowItems[index];
            Rows[index].SendTapped();
            SetValueKeepingBindings(SelectedItemProperty, item);
            ItemTapped?.Invoke(this, new ItemTappedEventArgs(null, item, index));
        }

        protected override Cell CreateDefault(object item)
        {
            // Xamarin.Forms sets Text once to the item's ToString(), or null for a null item. Here
            // Text is bound to the row's whole binding context instead.
            var cell = new TextCell();
            cell.SetBinding(TextCell.TextProperty, new Binding("."));
            return cell;
        }

        protected override void SetupContent(Cell content, int index)
        {
            base.SetupContent(content, index);
            content.SendAppearing();
        }

        private void OnSelectedItemChanged(object item)
        {
            int index = -1;
            for (int i = 0; i < RowItems.Count; i++)
            {
                if (Equals(RowItems[i], item))
                {
                    index = i;
                }
            }
            ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs(item, index));
        }
    }

    public abstract class TableSectionBase : BindableObject
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(TableSectionBase), null);

        protected TableSectionBase()
        {
        }

        protected TableSectionBase(string title)
        {
            Title = title;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
    }

    public abstract class TableSectionBase<T> : TableSectionBase, IList<T>, INotifyCollectionChanged where T : BindableObject
    {
        private readonly ObservableCollection<T> _children = new ObservableCollection<T>();

        protected TableSectionBase()
        {
            _children.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e);
        }

        protected TableSectionBase(string title) : base(title)
        {
            _children.CollectionChanged += (s, e) => CollectionChanged?.Invoke(this, e);
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public int Count
        {
            get { return _children.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return _children[index]; }
            set { _children[index] = value; }
        }

        public void Add(T item)
        {
            _children.Add(item);
        }

        public void Add(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
            {
                _children.Add(item);
            }
        }

        public void Clear()
        {
            _children.Clear();
        }

        public bool Contains(T item)
        {
            return _children.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _children.CopyTo(array, arrayIndex);
        }

        public int IndexOf(T item)
        {
            return _children.IndexOf(item);
        }

        public void Insert(int index, T item)
        {
            _children.Insert(index, item);
        }

        public bool Remove(T item)
        {
            return _children.Remove(item);
        }

        public void RemoveAt(int index)
        {
            _children.RemoveAt(index);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public sealed class TableSection : TableSectionBase<Cell>
    {
        public TableSection()
        {
        }

        public TableSection(string title) : base(title)
        {
        }
    }

    public sealed class TableRoot : TableSectionBase<TableSection>
    {
        public TableRoot()
        {
        }

        public TableRoot(string title) : base(title)
        {
        }
    }

    /// <summary>Sections of cells; every cell is a logical child of the table, in the sections' order, and takes its binding context.</summary>
    [ContentProperty("Root")]
    public class TableView : View
    {
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(TableView), -1);
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(TableView), false);

        private TableRoot _root;

        public TableView() : this(new TableRoot())
        {
        }

        public TableView(TableRoot root)
        {
            Root = root;
        }

        public TableIntent Intent { get; set; } = TableIntent.Data;

        public TableRoot Root
        {
            get { return _root; }
            set
            {
                if (_root != null)
                {
                    _root.CollectionChanged -= OnRootChanged;
                    foreach (TableSection section in _root)
                    {
                        section.CollectionChanged -= OnSectionChanged;
                    }
                }
                _root = value;
                if (_root != null)
                {
                    _root.CollectionChanged += OnRootChanged;
                    foreach (TableSection section in _root)
                    {
                        section.CollectionChanged += OnSectionChanged;
                    }
                }
                SyncCells();
                OnPropertyChanged(nameof(Root));
            }
        }

        public int RowHeight
        {
            get { return (int)GetValue(RowHeightProperty); }
            set { SetValue(RowHeightProperty, value); }
        }

        public bool HasUnevenRows
        {
            get { return (bool)GetValue(HasUnevenRowsProperty); }
            set { SetValue(HasUnevenRowsProperty, value); }
        }

        private void OnRootChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (TableSection section in e.OldItems)
                {
                    section.CollectionChanged -= OnSectionChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (TableSection section in e.NewItems)
                {
                    section.CollectionChanged += OnSectionChanged;
                }
            }
            SyncCells();
        }

        private void OnSectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SyncCells();
        }

        private void SyncCells()
        {
            List<Cell> cells = _root == null ? new List<Cell>() : _root.SelectMany(s => s).ToList();
            foreach (Element old in LogicalChildren.ToList())
            {
                if (!cells.Contains(old as Cell))
                {
                    RemoveLogicalChild(old);
                }
            }
            for (int i = 0; i < cells.Count; i++)
            {
                if (!LogicalChildren.Contains(cells[i]))
                {
                    InsertLogicalChild(i, cells[i]);
                }
            }
        }
    }
}
