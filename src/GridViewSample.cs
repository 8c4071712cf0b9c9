/*
 * A Silverlight application that shows one sample Entity row. It also defines a DataGrid control
 * that wraps a Telerik RadGridView. On Startup, App makes a Page the root visual and routes
 * unhandled exceptions to the host page's JavaScript when no debugger is attached. Page's Loaded
 * handler gives its dataGrid element a one-item collection. DataGrid finds the RadGridView in its
 * template and from then on mirrors its own Columns collection into the inner grid's columns.
 * Column changes made before OnApplyTemplate runs reach the inner grid only through the initial
 * sync that OnApplyTemplate performs. Each DataGridColumn owns one GridViewDataColumn and copies
 * its CellTemplate style onto it.
 */
namespace GridViewSample {
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Browser;
    using System.Windows.Threading;
    using System.Collections.ObjectModel;
    using Telerik.Windows.Controls;


    public partial class Page : UserControl {
        public Page() {
            InitializeComponent();
        }

        /// <summary>
        /// This runs on Loaded, after InitializeComponent has created the dataGrid element, and
        /// gives that element's ItemsSource a collection holding one Entity.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            var data = new ObservableCollection<Entity>();
			data.Add(new Entity() { Property1 = "Some value", Property2 = "Other value" });
            this.dataGrid.ItemsSource = data;
        }
    }

    public partial class App : Application {
        public App() {
            this.Startup += this.Application_Startup;
            this.Exit += this.Application_Exit;
            this.UnhandledException += this.Application_UnhandledException;
            this.InitializeComponent();
        }

        private void Application_Startup(object sender, StartupEventArgs e) {
            this.RootVisual = new Page();
        }

        private void Application_Exit(object sender, EventArgs e) {
        }

        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e) {
            // With a debugger attached, the exception is not marked handled, so it surfaces in the
            // debugger.
            if (!System.Diagnostics.Debugger.IsAttached) {
                // NOTE: This will allow the application to continue running after an exception has been thrown
                // but not handled. 
                // For production applications this error handling should be replaced with something that will 
                // report the error to the website and stop the application.
                e.Handled = true;
                // The report is queued on the dispatcher to run after this handler returns, and
                // the lambda captures the event args for later use.
                Deployment.Current.Dispatcher.BeginInvoke(() => ReportErrorToDOM(e));
            }
        }

        private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e) {
            try {
                string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace;
                // The replacements make the message fit inside a double-quoted JavaScript literal.
                // Backslashes are doubled first, so backslashes added later are not doubled again.
                // Double quotes become single quotes so the literal cannot be closed early. CRLF
                // is replaced before lone LF or CR, so "a\r\nb" gives one two-character \n escape,
                // not two.
                errorMsg = errorMsg.Replace(@"\", @"\\").Replace('"', '\'').Replace("\r\n", @"\n").Replace("\n", @"\n").Replace("\r", @"\n");

                // Any exception from building or evaluating the script is swallowed by the empty
                // catch.
                HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight 2 Application " + errorMsg + "\");");
            }
            catch (Exception) {
            }
        }
    }

    public class Entity
    {
        public string Property1 { get; set; }
        public string Property2 { get; set; }
    }

    public class DataGrid : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(object), typeof(DataGrid), new PropertyMetadata(null));
        /// <summary>
        /// The default is true, and the callback forwards later changes to the inner grid once the
        /// template has been applied.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register("AutoGenerateColumns", typeof(bool), typeof(DataGrid), new PropertyMetadata(true, AutoGenerateColumnsChanged));

        /// <summary>
        /// Edits to this collection reach the inner grid only after OnApplyTemplate has subscribed
        /// Columns_CollectionChanged.
        /// </summary>
        public ObservableCollection<DataGridColumn> Columns { get; set; }

        public object ItemsSource
        {
            get { return base.GetValue(ItemsSourceProperty); }
            set { base.SetValue(ItemsSourceProperty, value); }
        }

        public bool AutoGenerateColumns
        {
            get { return (bool)base.GetValue(AutoGenerateColumnsProperty); }
            set { base.SetValue(AutoGenerateColumnsProperty, value); }
        }

        /// <summary>
        /// Before the template is applied, the new value is not forwarded. OnApplyTemplate only
        /// reads it to choose the direction of the first column sync.
        /// </summary>
        private static void AutoGenerateColumnsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            DataGrid grid = sender as DataGrid;
            if (grid != null && grid._TelerikGrid != null)
                grid._TelerikGrid.AutoGenerateColumns = (bool)e.NewValue;
        }

        /// <summary>
        /// This stays null until OnApplyTemplate finds the template part. The property callback and
        /// the collection handler both check for null.
        /// </summary>
        private RadGridView _TelerikGrid = null;

        public DataGrid()
            : base()
        {
            // The control's template comes from the default style keyed by the DataGrid type.
            this.DefaultStyleKey = typeof(DataGrid);
            this.Columns = new ObservableCollection<DataGridColumn>();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain a RadGridView named "Grid". Otherwise the control throws
            // here.
            this._TelerikGrid = GetTemplateChild("Grid") as RadGridView;
            if (this._TelerikGrid == null)
                throw new NullReferenceException();

            // When true, columns flow from inner to outer: each column already in the inner grid
            // is wrapped and appended to Columns. When false, a synthetic Reset flows from outer
            // to inner, rebuilding the inner grid from Columns.
            if (this.AutoGenerateColumns)
            {
                foreach (var item in this._TelerikGrid.Columns)
                {
                    this.Columns.Add(new DataGridColumn(item as GridViewDataColumn));
                }
            }
            else
            {
                this.Columns_CollectionChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }

            // The handler is attached only after the initial sync, so the adds above are not
            // pushed back into the inner grid.
            this.Columns.CollectionChanged -= new NotifyCollectionChangedEventHandler(Columns_CollectionChanged);
            // The removal just above keeps a single subscription if the template is applied more
            // than once.
            this.Columns.CollectionChanged += new NotifyCollectionChangedEventHandler(Columns_CollectionChanged);
        }

        /// <summary>
        /// Outer collection changes are translated into edits on the inner grid's Columns, matched
        /// through each wrapper's EncapsulatedColumn.
        /// </summary>
        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this._TelerikGrid == null)
                return;

            DataGridColumn column;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (object item in e.NewItems)
                    {
                        column = (DataGridColumn)item;
                        // Inner columns that are already present are skipped, for example the ones
                        // wrapped during auto-generation.
                        if (!this._TelerikGrid.Columns.Contains(column.EncapsulatedColumn))
                            this._TelerikGrid.Columns.Add(column.EncapsulatedColumn);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (object item in e.OldItems)
                    {
                        column = (DataGridColumn)item;
                        // Only the first inner column that Equals the wrapped column is removed. A
                        // column the inner grid lacks is ignored.
                        for (int i = 0; i < this._TelerikGrid.Columns.Count; i++)
                        {
                            if (this._TelerikGrid.Columns[i].Equals(column.EncapsulatedColumn))
                            {
                                this._TelerikGrid.Columns.RemoveAt(i);
                                break;
                            }
                        }
                    }
                    break;
                // A replace is handled as a remove followed by an add. The new inner column is
                // appended at the end, not placed at the old index.
                case NotifyCollectionChangedAction.Replace:
                    foreach (object item in e.OldItems)
                    {
                        column = (DataGridColumn)item;
                        for (int i = 0; i < this._TelerikGrid.Columns.Count; i++)
                        {
                            if (this._TelerikGrid.Columns[i].Equals(column.EncapsulatedColumn))
                            {
                                this._TelerikGrid.Columns.RemoveAt(i);
                                break;
                            }
                        }
                    }

                    foreach (object item in e.NewItems)
                    {
                        column = (DataGridColumn)item;
                        if (!this._TelerikGrid.Columns.Contains(column.EncapsulatedColumn))
                            this._TelerikGrid.Columns.Add(column.EncapsulatedColumn);
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // The inner grid is rebuilt from the full Columns collection in order. This
                    // path serves the synthetic Reset from OnApplyTemplate and also a Clear on
                    // Columns.
                    this._TelerikGrid.Columns.Clear();
                    foreach (DataGridColumn item in this.Columns)
                    {
                        this._TelerikGrid.Columns.Add(item.EncapsulatedColumn);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public class DataGridColumn : FrameworkElement
    {
        /// <summary>
        /// The property holds a Style rather than a DataTemplate. Its default is null.
        /// </summary>
        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register("CellTemplate", typeof(Style), typeof(DataGridColumn), new PropertyMetadata(CellTemplateChanged));

        private GridViewDataColumn _TelerikColumn;

        /// <summary>
        /// This public constructor creates a fresh inner column. The internal one below wraps an
        /// inner grid column during auto-generation.
        /// </summary>
        public DataGridColumn()
            : base()
        {
            this._TelerikColumn = new GridViewDataColumn();
        }

        internal DataGridColumn(GridViewDataColumn telerikColumn)
            : base()
        {
            this._TelerikColumn = telerikColumn;
        }

        internal GridViewDataColumn EncapsulatedColumn
        {
            get { return this._TelerikColumn; }
        }

        public Style CellTemplate
        {
            get { return (Style)base.GetValue(CellTemplateProperty); }
            set { base.SetValue(CellTemplateProperty, value); }
        }

        private static void CellTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A non-null style has its TargetType set to GridViewCell before it becomes the inner
            // column's CellStyle. A null value clears CellStyle.
            Style cellTemplate = (Style)e.NewValue;
            if (cellTemplate != null)
                cellTemplate.TargetType = typeof(Telerik.Windows.Controls.GridView.GridViewCell);

            (sender as DataGridColumn)._TelerikColumn.CellStyle = cellTemplate;
        }
    }

    /// <summary>
    /// This class declares no members, so it behaves as a plain ContentControl.
    /// </summary>
    public class DataGridCell : ContentControl
    {
    }
}
