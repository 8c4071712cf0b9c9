// Stand-in for the RadGridView grid: generates its columns from its items and shows them as text.
namespace Telerik.Windows.Controls
{
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public class RadGridView : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(RadGridView), new PropertyMetadata(ItemsSourceChanged));
        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register("AutoGenerateColumns", typeof(bool), typeof(RadGridView), new PropertyMetadata(true));

        public ObservableCollection<GridViewColumn> Columns { get; } = new ObservableCollection<GridViewColumn>();

        public object ItemsSource
        {
            get { return this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        public bool AutoGenerateColumns
        {
            get { return (bool)this.GetValue(AutoGenerateColumnsProperty); }
            set { this.SetValue(AutoGenerateColumnsProperty, value); }
        }

        private static void ItemsSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadGridView grid = (RadGridView)sender;
            object item = (e.NewValue as IEnumerable)?.Cast<object>().FirstOrDefault();
            if (grid.AutoGenerateColumns && item != null)
            {
                foreach (var property in item.GetType().GetProperties())
                    grid.Columns.Add(new GridViewDataColumn { UniqueName = property.Name });
            }
        }

        /// <summary>
        /// This gives a text table, with a header of column names joined by " | " and then one row
        /// per item, where RadGridView draws its rows on screen; with no ItemsSource, only the
        /// header line is written.
        /// </summary>
        public override string ToString()
        {
            var names = this.Columns.Select(column => ((GridViewDataColumn)column).UniqueName).ToList();
            var lines = ((IEnumerable)this.ItemsSource ?? new object[0]).Cast<object>()
                .Select(item => string.Join(" | ", names.Select(name => item.GetType().GetProperty(name).GetValue(item))));
            return string.Join("\n", lines.Prepend(string.Join(" | ", names)));
        }
    }

    public class GridViewColumn : FrameworkElement
    {
        public Style CellStyle { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        // The name of the item's property that the column shows.
        public string UniqueName { get; set; }
    }
}

namespace Telerik.Windows.Controls.GridView
{
    using System.Windows.Controls;

    public class GridViewCell : ContentControl
    {
    }
}
