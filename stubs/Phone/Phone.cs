// Stand-in for the phone: the Microsoft.Phone pages, frame and application service of Windows Phone 7.1
// that src/ uses. The frame navigates by XAML path and keeps the back stack; PhoneHost raises the events.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : ContentControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }

        internal void NavigatedTo(NavigationEventArgs e) => OnNavigatedTo(e);
    }

    public class PhoneApplicationFrame : ContentControl
    {
        readonly Stack<(PhoneApplicationPage, Uri)> backStack = new Stack<(PhoneApplicationPage, Uri)>();

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;
        public Uri CurrentSource { get; private set; }
        public bool CanGoBack => backStack.Count > 0;

        /// <summary>
        /// Makes the page whose XAML, embedded in the app's assembly, is the source's path
        /// ("/AddEditPage.xaml?choice=edit&amp;name=HOME"), and gives it the decoded query string.
        /// </summary>
        public bool Navigate(Uri source)
        {
            // The page is made, its OnNavigatedTo run and Navigated raised before this returns
            // true; on the phone, navigation is asynchronous and true only means it has started.
            string[] parts = source.OriginalString.Split('?', 2);
            Assembly app = Application.Current.GetType().Assembly;
            string pageClass = Xaml.Read(app, parts[0].TrimStart('/'))?.Attribute(Xaml.X + "Class")?.Value;
            if (pageClass == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(source));
                return false;
            }
            var query = new Dictionary<string, string>();
            foreach (string pair in parts.Length == 2 ? parts[1].Split('&') : new string[0])
            {
                string[] keyValue = pair.Split('=', 2);
                query[Uri.UnescapeDataString(keyValue[0])] = keyValue.Length == 2 ? Uri.UnescapeDataString(keyValue[1]) : "";
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(app.GetType(pageClass));
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(query);
            if (Content != null) backStack.Push(((PhoneApplicationPage)Content, CurrentSource));
            Show(page, source);
            return true;
        }

        public void GoBack()
        {
            (PhoneApplicationPage page, Uri source) = backStack.Pop();
            Show(page, source);
        }

        internal void Show(PhoneApplicationPage page, Uri source)
        {
            Content = page;
            CurrentSource = source;
            var e = new NavigationEventArgs(page, source);
            Navigated?.Invoke(this, e);
            page.NavigatedTo(e);
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }

    public class ActivatedEventArgs : EventArgs { }

    public class DeactivatedEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    /// <summary>Made from App.xaml; the phone raises its lifetime events.</summary>
    public class PhoneApplicationService
    {
        public static PhoneApplicationService Current { get; private set; }
        public IdleDetectionMode UserIdleDetectionMode { get; set; }
        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        public PhoneApplicationService()
        {
            Current = this;
        }

        /// <summary>
        /// The phone raises these lifetime events itself; in this stub nothing raises them until
        /// PhoneHost calls these methods.
        /// </summary>
        internal void Launch() => Launching?.Invoke(this, new LaunchingEventArgs());
        internal void Activate() => Activated?.Invoke(this, new ActivatedEventArgs());
        internal void Deactivate() => Deactivated?.Invoke(this, new DeactivatedEventArgs());
        internal void Close() => Closing?.Invoke(this, new ClosingEventArgs());
    }
}
