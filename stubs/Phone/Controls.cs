// Stand-in for the phone: the controls of Silverlight on Windows Phone 7.1 that src/ and its XAML use,
// with their text, content, items and events. It keeps no layout and draws nothing.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel { }

    public class StackPanel : Panel { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class Control : FrameworkElement
    {
        public Thickness Padding { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void OnClick() => Click?.Invoke(this, new RoutedEventArgs());
    }

    public class ListBoxItem : ContentControl { }

    public class ComboBoxItem : ContentControl { }

    /// <summary>A selector's items; clearing them clears the selection too.</summary>
    public class ItemCollection : Collection<object>
    {
        readonly Selector owner;

        internal ItemCollection(Selector owner)
        {
            this.owner = owner;
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            owner.SelectedIndex = -1;
        }
    }

    public class Selector : Control
    {
        public Selector()
        {
            Items = new ItemCollection(this);
        }

        public ItemCollection Items { get; }
        public int SelectedIndex { get; set; } = -1;
        public object SelectedItem => SelectedIndex == -1 ? null : Items[SelectedIndex];
    }

    public class ListBox : Selector { }

    public class ComboBox : Selector { }
}

namespace System.Windows.Documents
{
    /// <summary>src/ names this namespace in using lines only.</summary>
    internal static class Namespace { }
}

namespace System.Windows.Media.Animation
{
    /// <summary>src/ names this namespace in using lines only.</summary>
    internal static class Namespace { }
}
