/*
 * Shows every stored machine name in a list box, rebuilt each time the page is shown so changes
 * made on AddEditPage appear on return. The add and edit buttons open AddEditPage with the
 * matching choice, and edit also passes the selected name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace PCWaker
{
    public partial class ComputersPage : PhoneApplicationPage 
    {
        public ComputersPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            ItemCollection items = computerList.Items;
            // Clearing first stops items from being duplicated when the page is shown again.
            items.Clear();

            List<Computer> comps = App.comps.getComputers();
            for(int i = 0; i < comps.Count; i++)
            {
                String compName = comps[i].name;
                items.Add(new ListBoxItem() { HorizontalAlignment = HorizontalAlignment.Center, Margin = new Thickness(0, 10, 0, 0), Content = compName});
                // Selects the first item whenever at least one machine exists; with none, nothing
                // is selected and the edit button does nothing.
                computerList.SelectedIndex = 0;
            }
        }

        private void addButtonClicked(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/AddEditPage.xaml?choice=add", UriKind.RelativeOrAbsolute));
        }

        private void editButtonClicked(object sender, RoutedEventArgs e)
        {
            // -1 means no item is selected, so there is no name to pass.
            if (computerList.SelectedIndex != -1)
            {
                ListBoxItem item = computerList.SelectedItem as ListBoxItem;
                string content = item.Content as string;

                // AddEditPage reads this name from the "name" key and uses it as the dictionary
                // key to look up the machine. It is escaped so that '&', '=' or '#' stay in it.
                NavigationService.Navigate(new Uri("/AddEditPage.xaml?choice=edit&name="+Uri.EscapeDataString(content), UriKind.RelativeOrAbsolute));
            }
        }
    }
}
