// Stand-in for the phone itself: starts the app as the phone does, shows its page as text and takes a
// user's commands (tap, type, pick, back, switch). Program reads them from the console; the tests call Do.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PhoneHost
{
    public class Phone
    {
        PCWaker.App app;

        public bool Closed { get; private set; }
        public List<string> Messages => MessageBox.Shown;
        PhoneApplicationFrame Frame => app.RootFrame;

        /// <summary>Makes App, raises Launching and navigates to the default task of WMAppManifest.xml.</summary>
        public void Start()
        {
            Closed = false;
            app = new PCWaker.App();
            XDocument manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
            string firstPage = manifest.Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
            Run(() =>
            {
                PhoneApplicationService.Current.Launch();
                Frame.Navigate(new Uri("/" + firstPage, UriKind.Relative));
            });
        }

        /// <summary>One command: tap X, type X TEXT, pick X N, back or switch.</summary>
        public void Do(string command)
        {
            string[] words = command.Split(' ', 3);
            string target = command.Substring(command.IndexOf(' ') + 1);
            switch (words[0])
            {
                case "tap":
                    Button button = Elements().OfType<Button>().FirstOrDefault(b => b.Name == target || b.Content as string == target)
                        ?? throw new ArgumentException("no button " + target);
                    Run(button.OnClick);
                    break;
                case "type":
                    TextBox box = Find<TextBox>(words[1]);
                    Run(() =>
                    {
                        box.Focus(true);
                        box.Text = words.Length == 3 ? words[2] : "";
                        box.Focus(false);
                    });
                    break;
                case "pick":
                    Selector list = Find<Selector>(words[1]);
                    if (!int.TryParse(words.Length == 3 ? words[2] : "", out int item) || item < 0 || item >= list.Items.Count)
                        throw new ArgumentException("no item " + target);
                    list.SelectedIndex = item;
                    break;
                case "back":
                    if (Frame.CanGoBack) Run(Frame.GoBack);
                    else Close();
                    break;
                case "switch":
                    Run(() =>
                    {
                        PhoneApplicationService.Current.Deactivate();
                        PhoneApplicationService.Current.Activate();
                        Frame.Show((PhoneApplicationPage)Frame.Content, Frame.CurrentSource);
                    });
                    break;
                default:
                    throw new ArgumentException("commands: tap X, type X TEXT, pick X N, back, switch");
            }
        }

        /// <summary>The app closes (Closing), as on Back from the first page or at the end of input.</summary>
        public void Close()
        {
            if (Closed) return;
            Closed = true;
            Run(PhoneApplicationService.Current.Close);
        }

        /// <summary>The page's path, then each element that shows text, with its x:Name where it has one.</summary>
        public string Screen()
        {
            var screen = new StringBuilder(Frame.CurrentSource.OriginalString + "\n");
            foreach (FrameworkElement element in Elements())
            {
                string label = element.Name == null ? "" : element.Name + ": ";
                if (element is Selector selector)
                {
                    screen.AppendLine(label.TrimEnd());
                    for (int i = 0; i < selector.Items.Count; i++)
                        screen.AppendLine((i == selector.SelectedIndex ? "  [x] " : "  [ ] ") + ((ContentControl)selector.Items[i]).Content);
                }
                else if (((element as TextBlock)?.Text ?? (element as TextBox)?.Text ?? (element as ContentControl)?.Content as string) is string text)
                {
                    screen.AppendLine(label + text);
                }
            }
            return screen.ToString();
        }

        T Find<T>(string name) where T : FrameworkElement =>
            Elements().OfType<T>().FirstOrDefault(e => e.Name == name) ?? throw new ArgumentException("no " + typeof(T).Name + " " + name);

        IEnumerable<FrameworkElement> Elements() => Shown((UIElement)((ContentControl)Frame.Content).Content);

        static IEnumerable<FrameworkElement> Shown(UIElement element) =>
            element.Visibility == Visibility.Collapsed ? [] : element is Panel panel ? panel.Children.SelectMany(Shown) : [(FrameworkElement)element];

        /// <summary>An exception that escapes the app's code is raised as UnhandledException; unhandled, the app ends.</summary>
        void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                var e = new ApplicationUnhandledExceptionEventArgs(ex, false);
                app.RaiseUnhandledException(e);
                if (!e.Handled)
                {
                    Closed = true;
                    throw;
                }
            }
        }
    }
}
