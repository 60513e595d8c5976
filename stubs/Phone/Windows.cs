// Stand-in for the phone: the System.Windows part of Silverlight on Windows Phone 7.1 that src/ uses,
// with the XAML reader behind Application.LoadComponent. It keeps no layout and draws nothing.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs { }

    public enum Visibility { Visible, Collapsed }

    public enum HorizontalAlignment { Left, Center, Right, Stretch }

    /// <summary>Spacing around an element: drawing, so it is taken and kept nowhere.</summary>
    public struct Thickness
    {
        /// <summary>
        /// The four values are dropped, unlike the real Thickness, which keeps them in Left, Top,
        /// Right and Bottom.
        /// </summary>
        public Thickness(double left, double top, double right, double bottom) { }
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        internal void Focus(bool got) => (got ? GotFocus : LostFocus)?.Invoke(this, new RoutedEventArgs());
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();
        public string Name { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public Thickness Margin { get; set; }

        public object FindName(string name) => names.GetValueOrDefault(name);
    }

    public class Application
    {
        public static Application Current { get; private set; }
        public SilverlightHost Host { get; } = new SilverlightHost();
        /// <summary>
        /// Only kept: setting it shows nothing, where on the phone it becomes the visual the app
        /// draws.
        /// </summary>
        public UIElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application()
        {
            Current = this;
        }

        internal void RaiseUnhandledException(ApplicationUnhandledExceptionEventArgs e) => UnhandledException?.Invoke(this, e);

        /// <summary>Makes the elements of "/Assembly;component/File.xaml", embedded in the component's assembly.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            Xaml.Fill(component, Xaml.Read(component.GetType().Assembly, path.Substring(path.IndexOf(";component/") + 11)), component);
        }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        /// <summary>
        /// Stored only; no frame rate counter appears, unlike on the phone.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }

        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>No dialog: the phone prints the text and keeps it in Shown.</summary>
    public static class MessageBox
    {
        internal static readonly List<string> Shown = new List<string>();

        /// <summary>
        /// Returns nothing and does not wait, where the phone's MessageBox.Show blocks until the
        /// user closes the dialog and returns a MessageBoxResult.
        /// </summary>
        public static void Show(string messageBoxText)
        {
            Shown.Add(messageBoxText);
            Console.WriteLine("message: " + messageBoxText);
        }
    }

    internal static class Xaml
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static XElement Read(Assembly assembly, string file)
        {
            using IO.Stream stream = assembly.GetManifestResourceStream(file);
            return stream == null ? null : XDocument.Load(stream).Root;
        }

        /// <summary>
        /// Sets the target's x:Name, events and string or enum properties from the element's attributes,
        /// then adds its children: to a list property element, a panel, or as content. What the stand-in
        /// has no member for is drawing, and is left out.
        /// </summary>
        internal static void Fill(object target, XElement xml, object root)
        {
            Type type = target.GetType();
            foreach (XAttribute a in xml.Attributes())
            {
                string member = a.Name.Namespace == XNamespace.None ? a.Name.LocalName : "";
                if (a.Name == X + "Name" && root is FrameworkElement scope)
                {
                    scope.names[a.Value] = target;
                    ((FrameworkElement)target).Name = a.Value;
                }
                else if (type.GetEvent(member) is EventInfo e)
                {
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, root, a.Value));
                }
                else if (type.GetProperty(member) is PropertyInfo p && (p.PropertyType.IsEnum || p.PropertyType.IsAssignableFrom(typeof(string))))
                {
                    p.SetValue(target, p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, a.Value) : a.Value);
                }
            }
            foreach (XElement child in xml.Elements())
            {
                string[] parts = child.Name.LocalName.Split('.');
                if (parts.Length == 2)
                {
                    if (type.GetProperty(parts[1])?.GetValue(target) is IList list)
                        foreach (XElement item in child.Elements()) list.Add(Create(item, root));
                }
                else if (Create(child, root) is UIElement element)
                {
                    if (target is Panel panel) panel.Children.Add(element);
                    else ((ContentControl)target).Content = element;
                }
            }
        }

        static object Create(XElement xml, object root)
        {
            string ns = xml.Name.NamespaceName;
            ns = ns.StartsWith("clr-namespace:") ? ns.Substring(14).Split(';')[0] : "System.Windows.Controls";
            Type type = typeof(Xaml).Assembly.GetType(ns + "." + xml.Name.LocalName);
            if (type == null) return null;
            object element = Activator.CreateInstance(type);
            Fill(element, xml, root);
            return element;
        }
    }
}
