// Stand-in for the Silverlight runtime and plug-in: only what GridViewSample calls, shown as text.
namespace System.Windows
{
    using System.Collections.Generic;
    using System.IO;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class DependencyPropertyChangedEventArgs
    {
        public object NewValue { get; internal set; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
            : this(defaultValue, null)
        {
        }

        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback)
            : this(null, propertyChangedCallback)
        {
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            this.DefaultValue = defaultValue;
            this.PropertyChangedCallback = propertyChangedCallback;
        }

        internal object DefaultValue { get; }

        internal PropertyChangedCallback PropertyChangedCallback { get; }
    }

    public class DependencyProperty
    {
        internal string Name;
        internal PropertyMetadata Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            // Only the name and metadata are kept, and propertyType and ownerType are ignored, so
            // SetValue accepts a value of any type here, where Silverlight rejects one that does
            // not match the registered type.
            return new DependencyProperty { Name = name, Metadata = typeMetadata };
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        // Raised with the property's name after each change, for TemplateBinding.
        internal event Action<string> Changed;

        public object GetValue(DependencyProperty dp)
        {
            return this.values.TryGetValue(dp, out object value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            if (Equals(this.GetValue(dp), value))
                return;
            this.values[dp] = value;
            dp.Metadata.PropertyChangedCallback?.Invoke(this, new DependencyPropertyChangedEventArgs { NewValue = value });
            this.Changed?.Invoke(dp.Name);
        }
    }

    public class FrameworkElement : DependencyObject
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public event RoutedEventHandler Loaded;

        internal virtual IEnumerable<FrameworkElement> VisualChildren
        {
            get { return new FrameworkElement[0]; }
        }

        public object FindName(string name)
        {
            return this.Names.GetValueOrDefault(name);
        }

        public virtual void OnApplyTemplate()
        {
        }

        // What the plug-in does to show an element: apply its template, show its children, raise Loaded.
        internal void Show()
        {
            (this as Control)?.ApplyTemplate();
            foreach (FrameworkElement child in this.VisualChildren)
                child.Show();
            this.Loaded?.Invoke(this, new RoutedEventArgs());
        }

        internal void Print(TextWriter screen, string indent)
        {
            screen.WriteLine(indent + this.ToString().Replace("\n", "\n" + indent));
            foreach (FrameworkElement child in this.VisualChildren)
                child.Print(screen, indent + "  ");
        }
    }

    public class Style
    {
        public Type TargetType { get; set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            this.ExceptionObject = ex;
            this.Handled = handled;
        }

        public Exception ExceptionObject { get; set; }

        public bool Handled { get; set; }
    }

    public class Deployment
    {
        public static Deployment Current { get; } = new Deployment();

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public class Application
    {
        public event StartupEventHandler Startup;

        public event EventHandler Exit;

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public FrameworkElement RootVisual { get; set; }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            Xaml.Load(component, Reflection.Assembly.Load(parts[0]), parts[1]);
        }

        // The plug-in: runs the application, then writes its page to the screen.
        public static void Run(Application app, TextWriter screen)
        {
            app.Raise(() => app.Startup?.Invoke(app, new StartupEventArgs()));
            app.Raise(() => app.RootVisual?.Show());
            Queue<Action> queue = Deployment.Current.Dispatcher.Queue;
            while (queue.Count > 0)
                app.Raise(queue.Dequeue());
            app.Exit?.Invoke(app, EventArgs.Empty);
            app.RootVisual?.Print(screen, "");
        }

        private void Raise(Action step)
        {
            try
            {
                step();
            }
            catch (Exception ex)
            {
                var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
                this.UnhandledException?.Invoke(this, args);
                // An exception left unhandled is rethrown out of Run here, while the Silverlight
                // plug-in reports it to the hosting page instead.
                if (!args.Handled)
                    throw;
            }
        }
    }
}

namespace System.Windows.Controls
{
    using System.Collections.Generic;

    public class Control : FrameworkElement
    {
        private FrameworkElement templateRoot;

        protected object DefaultStyleKey { get; set; }

        internal override IEnumerable<FrameworkElement> VisualChildren
        {
            get { return this.templateRoot == null ? base.VisualChildren : new[] { this.templateRoot }; }
        }

        public bool ApplyTemplate()
        {
            if (this.templateRoot != null || !(this.DefaultStyleKey is Type key))
                return false;
            this.templateRoot = Xaml.Template(this, key);
            this.OnApplyTemplate();
            return true;
        }

        protected DependencyObject GetTemplateChild(string childName)
        {
            return this.FindName(childName) as DependencyObject;
        }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }

        internal override IEnumerable<FrameworkElement> VisualChildren
        {
            get { return this.Content is FrameworkElement content ? new[] { content } : base.VisualChildren; }
        }
    }

    public class UserControl : ContentControl
    {
    }

    public class Grid : FrameworkElement
    {
        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();

        internal override IEnumerable<FrameworkElement> VisualChildren
        {
            get { return this.Children; }
        }
    }
}

namespace System.Windows.Threading
{
    using System.Collections.Generic;

    public class Dispatcher
    {
        internal readonly Queue<Action> Queue = new Queue<Action>();

        /// <summary>
        /// Only queues the action, which Application.Run runs after the root visual is shown, and
        /// returns nothing, unlike Silverlight's BeginInvoke, which returns a DispatcherOperation
        /// and runs the action on the UI thread.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            this.Queue.Enqueue(a);
        }
    }
}

namespace System.Windows.Browser
{
    using Jint.Runtime;

    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlWindow
    {
        // Runs the script in the page; an uncaught error goes to the console, and on to the caller.
        public object Eval(string code)
        {
            try
            {
                // Each call evaluates in a new Jint engine, so no script state carries from one
                // call to the next, unlike a browser page, whose window keeps its globals.
                return new Jint.Engine().Evaluate(code).ToObject();
            }
            catch (JavaScriptException ex)
            {
                Console.Error.WriteLine("Uncaught Error: " + ex.Message);
                throw;
            }
        }
    }
}
