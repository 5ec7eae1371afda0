/*
 * Holds one RecyclerView row as a FrameLayout with a coloured background view beneath a native
 * view rendered from a Forms cell. BindContent creates a fresh cell from the template on each bind
 * and binds it to the content. It then swaps out the previous native view and its click handlers
 * and applies the selection tint. Clicks and long clicks go to the owner's callbacks with the
 * row's adapter position.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Ralsanex.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using View = Android.Views.View;
using Color = Android.Graphics.Color;

namespace FipMobile.Droid.Ui.Views.MultiselectListView
{
    /// <summary>
    /// A simple RecyclerView view holder that hosts a rendered Forms cell.
    /// </summary>
    public class CellViewAdapter : RecyclerView.ViewHolder
    {
        private static Color DefaultBackgroundColor = Color.Transparent;
        /// <summary>
        /// Semi-transparent tint that the background view shows behind the cell when the row is
        /// selected.
        /// </summary>
        private static Color SelectedBackgroundColor = Color.Argb(200, 204, 232, 240);

        private Context _context;
        private Action<CellViewAdapter, int> _clickListener;

        private Action<CellViewAdapter, int> _longClickListener;
        private View _bindedCell;
        private View _backgroundView;

        public CellViewAdapter(Action<CellViewAdapter, int> clickListener, Action<CellViewAdapter, int> longClickListener, Context context)
            : base(new FrameLayout(context))
        {
            _context = context;

            var itemView = ItemView as FrameLayout;

            // Added first, so it sits beneath the cell view added later in BindContent.
            _backgroundView = new View(RunningDevice.Current.GetAppContext<Context>());
            _backgroundView.SetBackgroundColor(DefaultBackgroundColor);

            itemView.AddView(_backgroundView);

            // Copied onto each bound cell view in BindContent.
            ItemView.Clickable = true;

            _clickListener = clickListener;
            _longClickListener = longClickListener;
        }

        public void BindContent(DataTemplate template, NotifierObject content, Xamarin.Forms.View parentListView, bool isSelected = false)
        {
            Cell formsCell;
            ViewGroup itemView;
            // A template whose content is not a Cell makes the cast fail; the error is written to
            // the console and the row keeps its previous content.
            try
            {
                formsCell = (Cell)template.CreateContent();
                itemView = (ViewGroup) ItemView;
            }
            catch (Exception e)
            {
                Console.WriteLine("You may have an error in your rendered View / CellView: " + e);
                Console.WriteLine("StackTrace:" + e.StackTrace);
                return;
            }
            
            formsCell.BindingContext = content;

            // Handlers are detached before removal so a recycled holder does not keep the old
            // view's callbacks.
            if (_bindedCell != null)
            {
                _bindedCell.Click -= Click;
                _bindedCell.LongClick -= LongClick;

                itemView.RemoveView(_bindedCell);
            }

            _bindedCell = CellFactory.GetCell(formsCell, null, itemView, _context, parentListView);

            _bindedCell.Clickable = itemView.Clickable;
            _bindedCell.Click += Click;
            _bindedCell.LongClick += LongClick;

            itemView.AddView(_bindedCell);
            
            // Every bind resets the tint, so when isSelected is omitted a recycled row that was
            // selected is cleared.
            SetSelected(isSelected);
        }

        private void Click(object sender, EventArgs eventArgs)
        {
            try
            {
                // AdapterPosition is read at click time, so it reflects moves made after binding;
                // exceptions from the callback are logged.
                _clickListener(this, AdapterPosition);
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
            }
        }

        private void LongClick(object sender, View.LongClickEventArgs longClickEventArgs)
        {
            try
            {
                _longClickListener(this, AdapterPosition);
            }
            catch (Exception e)
            {
                Log.LogException(this, e);
            }
        }

        private void ClickAnimation()
        {
            var animation = new AlphaAnimation(1, 0);
            animation.Interpolator = new DecelerateInterpolator();
            animation.Duration = 1000;
            ItemView.StartAnimation(animation);
        }

        public void SetSelected(bool selected)
        {
            var color = selected ? SelectedBackgroundColor : DefaultBackgroundColor;
            _backgroundView.SetBackgroundColor(color);
        }
    }
}
