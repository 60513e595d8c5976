// Stand-in for the phone: page navigation of Silverlight on Windows Phone 7.1, as src/ uses it.
using System.Collections.Generic;
using Microsoft.Phone.Controls;

namespace System.Windows.Navigation
{
    /// <summary>A page's way to its frame.</summary>
    public class NavigationService
    {
        readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack => frame.CanGoBack;

        public void GoBack() => frame.GoBack();

        /// <summary>
        /// Navigates within this call, so the page is made and shown before it returns; on the
        /// phone, navigation is asynchronous.
        /// </summary>
        public bool Navigate(Uri source) => frame.Navigate(source);
    }

    public class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; }
    }

    public class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; }
        public Uri Uri { get; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        internal NavigationFailedEventArgs(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
        public bool Handled { get; set; }
    }
}
