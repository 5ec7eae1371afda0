/*
 * A ListView with fixed-height rows, built from an item list and a cell type.
 */
using System;
using System.Collections;
using Xamarin.Forms;

namespace FipMobile.Ui.Controls
{
    public class SimpleListView : ListView
    {
        /// <summary>
        /// Rows default to 20 units high.
        /// </summary>
        public SimpleListView(IList itemsSource, Type dataTemplateType) : this(itemsSource, dataTemplateType, 20)
        {
        }

        public SimpleListView(IList itemsSource, Type dataTemplateType, int rowHeight)
        {
            RowHeight = rowHeight;
            ItemsSource = itemsSource;

            // The template creates a new instance of dataTemplateType for each row, so the type
            // must be a cell, such as a SimpleCell subclass.
            var listDataTemplate = new DataTemplate(dataTemplateType);
            ItemTemplate = listDataTemplate;
        }
    }
}
