// What the Silverlight build generates from App.xaml and Page.xaml.
namespace GridViewSample {
    using System;
    using System.Windows;

    public partial class App {
        public void InitializeComponent() {
            Application.LoadComponent(this, new Uri("/GridViewSample;component/App.xaml", UriKind.Relative));
        }
    }

    public partial class Page {
        internal DataGrid dataGrid;

        public void InitializeComponent() {
            Application.LoadComponent(this, new Uri("/GridViewSample;component/Page.xaml", UriKind.Relative));
            this.dataGrid = (DataGrid)this.FindName("dataGrid");
        }
    }
}
