namespace FipMobile.Ui.Controls.MultiselectView
{
    /// <summary>
    /// Marks a page whose multiselect list view can be edited.
    /// </summary>
    public interface IMultiselectListViewEditingPage
    {
    }
}
