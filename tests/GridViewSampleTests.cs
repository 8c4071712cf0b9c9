/*
 * Checks that DataGrid passes its settings and column edits on to the RadGridView built from its
 * template. Templated makes a TestGrid with one Entity item and applies its template, and each
 * test then reads the inner grid through TestGrid.Inner and compares the UniqueName of each of its
 * columns. The first and last tests instead run the whole App through Application.Run, capturing
 * the printed page and the error console.
 */
namespace GridViewSample.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;
    using Xunit;

    public class GridViewSampleTests
    {
        /// <summary>
        /// Subclasses DataGrid only to reach the protected GetTemplateChild; Inner is null until
        /// ApplyTemplate has run, because the template's names are registered on the control only
        /// while Xaml builds the template.
        /// </summary>
        private class TestGrid : DataGrid
        {
            public RadGridView Inner
            {
                get { return (RadGridView)this.GetTemplateChild("Grid"); }
            }
        }

        private static TestGrid Templated(bool autoGenerateColumns, params DataGridColumn[] columns)
        {
            var grid = new TestGrid { AutoGenerateColumns = autoGenerateColumns };
            foreach (DataGridColumn column in columns)
                grid.Columns.Add(column);
            // The single item gives generation something to read, since RadGridView takes its
            // columns from the first item's properties.
            grid.ItemsSource = new[] { new Entity { Property1 = "a", Property2 = "b" } };
            grid.ApplyTemplate();
            return grid;
        }

        private static string[] Names(TestGrid grid)
        {
            return grid.Inner.Columns.Select(column => ((GridViewDataColumn)column).UniqueName).ToArray();
        }

        [Fact]
        public void StartShowsThePage()
        {
            var screen = new StringWriter();
            Application.Run(new App(), screen);
            // Each level of the tree is indented by two more spaces; the last two lines are the
            // inner RadGridView's table, one level below the DataGrid, and each line of that table
            // gets the same indent.
            Assert.Equal("GridViewSample.Page\n  System.Windows.Controls.Grid\n    GridViewSample.DataGrid\n      Property1 | Property2\n      Some value | Other value\n", screen.ToString());
        }

        [Fact]
        public void AutoGenerateColumnsReachesTheInnerGrid()
        {
            TestGrid generated = Templated(true);
            Assert.Equal(new[] { "Property1", "Property2" }, Names(generated));
            Assert.Equal(2, generated.Columns.Count);
            generated.AutoGenerateColumns = false;
            Assert.False(generated.Inner.AutoGenerateColumns);

            TestGrid rebuilt = Templated(false, new DataGridColumn());
            Assert.False(rebuilt.Inner.AutoGenerateColumns);
            // With generation off, the one added column is the only one, and a DataGridColumn with
            // nothing set gives a UniqueName of null.
            Assert.Equal(new string[] { null }, Names(rebuilt));
        }

        [Fact]
        public void ColumnEditsAreMirroredOnTheInnerGrid()
        {
            TestGrid grid = Templated(true);
            // Trace of the inner names: re-adding Columns[1] keeps [Property1, Property2],
            // RemoveAt(0) leaves [Property2], a new column appends null, replacing index 0 gives
            // [null, null], and Clear empties the list.
            grid.Columns.Add(grid.Columns[1]);
            Assert.Equal(new[] { "Property1", "Property2" }, Names(grid));
            grid.Columns.RemoveAt(0);
            Assert.Equal(new[] { "Property2" }, Names(grid));
            grid.Columns.Add(new DataGridColumn());
            Assert.Equal(new[] { "Property2", null }, Names(grid));
            grid.Columns[0] = new DataGridColumn();
            Assert.Equal(new string[] { null, null }, Names(grid));
            grid.Columns.Clear();
            Assert.Empty(grid.Inner.Columns);
        }

        [Fact]
        public void CellTemplateBecomesTheInnerCellStyle()
        {
            var style = new Style { TargetType = typeof(DataGridCell) };
            TestGrid grid = Templated(false, new DataGridColumn { CellTemplate = style });
            Assert.Same(style, grid.Inner.Columns[0].CellStyle);
            // The same Style instance is used by the inner column, and its TargetType is rewritten
            // from DataGridCell to GridViewCell.
            Assert.Equal(typeof(GridViewCell), style.TargetType);
        }

        [Fact]
        public void ErrorsReachTheHostingPage()
        {
            var console = new StringWriter();
            Console.SetError(console);
            // Deployment.Current is shared by every test, and Run empties its queue, so this
            // throwing action runs during this Run only, after Startup and after the root visual
            // is shown.
            Deployment.Current.Dispatcher.BeginInvoke(() => throw new InvalidOperationException("a \"b\" c\\d\r\ne"));
            Application.Run(new App(), new StringWriter());
            // The "Uncaught Error: " prefix comes from HtmlWindow.Eval, and in the expected
            // message the double quotes have become single quotes and \r\n has become \n, followed
            // by the stack trace.
            Assert.StartsWith("Uncaught Error: Unhandled Error in Silverlight 2 Application a 'b' c\\d\ne   at ", console.ToString());
        }
    }
}
