/*
 * A selectable picker entry: IsSelected and Content are set through ChangeProperty with their
 * property names, and ToString shows the content.
 */
using Ralsanex.Mvvm;

namespace FipMobile.ViewModels.Ui
{
    class ModalPickerItemViewModel : BaseViewModel
    {
        public static readonly string IsSelectedPropertyName = "IsSelected";
        public static readonly string ContentPropertyName = "Content";

        private bool _isSelected;
        private object _content;
        
        public bool IsSelected
        {
            get { return _isSelected; }
            set { ChangeProperty(IsSelectedPropertyName, value, ref _isSelected); }
        }

        public object Content
        {
            get { return _content; }
            set { ChangeProperty(ContentPropertyName, value, ref _content); }
        }

        /// <summary>
        /// Content must be set before this is called; a null Content throws NullReferenceException.
        /// </summary>
        public override string ToString()
        {
            return Content.ToString();
        }
    }
}
