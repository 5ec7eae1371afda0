// Stand-in for Xamarin.Forms.Platform.Android (cell adapters of lists and tables, native rows of cells), written from the program's callers.
// A row's native view is a BaseCellView that keeps its Forms cell (a host reads the row through it); a text cell's row holds an
// image and a column of its text and detail. Tapping a row (AdapterView.PerformItemClick) taps the Forms cell.
using System.Collections.Generic;
using Android.Content;
using Android.Widget;
using AListView = Android.Widget.ListView;
using AOrientation = Android.Widget.Orientation;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>An adapter whose rows are Forms cells.</summary>
    public abstract class CellAdapter : BaseAdapter<object>, AdapterView.IOnItemClickListener, AdapterView.IOnItemLongClickListener
    {
        protected CellAdapter(Context context)
        {
            Context = context;
        }

        protected Context Context { get; }

        protected abstract Cell GetCellForPosition(int position);

        public override long GetItemId(int position)
        {
            return position;
        }

        public override AView GetView(int position, AView convertView, AViewGroup parent)
        {
            return CellFactory.GetCell(GetCellForPosition(position), convertView, parent, Context, null);
        }

        public override bool IsEnabled(int position)
        {
            return GetCellForPosition(position)?.IsEnabled ?? false;
        }

        public void OnItemClick(AdapterView parent, AView view, int position, long id)
        {
            HandleItemClick(parent, view, position, id);
        }

        public bool OnItemLongClick(AdapterView parent, AView view, int position, long id)
        {
            return false;
        }

        protected virtual void HandleItemClick(AdapterView parent, AView view, int position, long id)
        {
            GetCellForPosition(position)?.SendTapped();
        }
    }

    /// <summary>The rows of a Forms list: its cells, a tap goes to the list (cell, selection, ItemTapped).</summary>
    internal sealed class ListViewAdapter : CellAdapter
    {
        private readonly Xamarin.Forms.ListView _listView;

        public ListViewAdapter(Context context, Xamarin.Forms.ListView listView) : base(context)
        {
            _listView = listView;
        }

        public override int Count
        {
            get { return _listView.Rows.Count; }
        }

        public override object this[int position]
        {
            get { return _listView.RowItems[position]; }
        }

        protected override Cell GetCellForPosition(int position)
        {
            return position >= 0 && position < _listView.Rows.Count ? _listView.Rows[position] : null;
        }

        protected override void HandleItemClick(AdapterView parent, AView view, int position, long id)
        {
            _listView.NotifyRowTapped(position);
        }
    }

    /// <summary>The rows of a table: for each section a header text cell with its title, then its cells; every row under a divider line.</summary>
    public class TableViewModelRenderer : CellAdapter
    {
        private readonly TableView _view;
        private readonly Dictionary<TableSection, TextCell> _headers = new Dictionary<TableSection, TextCell>();

        public TableViewModelRenderer(Context context, AListView listView, TableView view) : base(context)
        {
            _view = view;
            listView.OnItemClickListener = this;
            listView.OnItemLongClickListener = this;
        }

        public override int Count
        {
            get { return Rows().Count; }
        }

        public override object this[int position]
        {
            get { return GetCellForPosition(position); }
        }

        public override AView GetView(int position, AView convertView, AViewGroup parent)
        {
            var row = new LinearLayout(Context) { Orientation = AOrientation.Vertical };
            row.AddView(base.GetView(position, null, parent));
            row.AddView(new AView(Context));
            return row;
        }

        protected override Cell GetCellForPosition(int position)
        {
            List<Cell> rows = Rows();
            return position >= 0 && position < rows.Count ? rows[position] : null;
        }

        protected override void HandleItemClick(AdapterView parent, AView view, int position, long id)
        {
            Cell cell = GetCellForPosition(position);
            if (cell != null && !_headers.ContainsValue(cell as TextCell))
            {
                cell.SendTapped();
            }
        }

        private List<Cell> Rows()
        {
            var rows = new List<Cell>();
            foreach (TableSection section in _view.Root)
            {
                TextCell header;
                if (!_headers.TryGetValue(section, out header))
                {
                    header = new TextCell();
                    _headers[section] = header;
                }

                header.Text = section.Title;
                rows.Add(header);
                rows.AddRange(section);
            }

            return rows;
        }
    }

    public static class CellFactory
    {
        /// <summary>The native row of a Forms cell.</summary>
        public static AView GetCell(Cell item, AView convertView, AViewGroup parent, Context context, Xamarin.Forms.View view)
        {
            return new BaseCellView(context, item);
        }
    }

    /// <summary>The native row of a cell; a text cell's row is an image then a column of its text and detail.</summary>
    public class BaseCellView : LinearLayout
    {
        public BaseCellView(Context context, Cell cell) : base(context)
        {
            Cell = cell;
            if (cell is TextCell textCell)
            {
                var texts = new LinearLayout(context) { Orientation = AOrientation.Vertical };
                texts.AddView(new TextView(context) { Text = textCell.Text });
                texts.AddView(new TextView(context) { Text = textCell.Detail });
                AddView(new ImageView(context));
                AddView(texts);
            }
        }

        public Cell Cell { get; }
    }
}
