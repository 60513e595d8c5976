/*
 * Lets the user add a machine, or change or delete one, with the mode picked by the "choice" query
 * key. In edit mode, OnNavigatedTo fills the three text boxes from the entry named by the "name"
 * key, relabels the title and button, and shows the remove button; any other choice gives add
 * mode. Each box shows example text while empty, and the focus handlers clear it on entry and
 * restore it on exit. buttonClicked then saves through App.comps and leaves the page only on
 * success, while removeClicked deletes and leaves.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace PCWaker
{
    public partial class AddEditPage : PhoneApplicationPage
    {
        /// <summary>
        /// Name of the entry being edited, used as its dictionary key by editComputer and
        /// removeComputer; it is set only in edit mode and stays null in add mode.
        /// </summary>
        private String computerToEdit;
        public AddEditPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            if (NavigationContext.QueryString.ContainsKey("choice"))
            {

                //which button was pressed?
                String choice = NavigationContext.QueryString["choice"];



                if (choice == "edit")
                {
                    if (NavigationContext.QueryString.ContainsKey("name"))
                    {
                        computerToEdit = NavigationContext.QueryString["name"];

                        // getComputer uses the dictionary indexer, so a name not in the collection
                        // throws here.
                        Computer toEdit = App.comps.getComputer(computerToEdit);

                        name.Text = toEdit.name;
                        ip.Text = toEdit.ip;
                        mac.Text = toEdit.mac;

                    }
                    else
                    {
                        NavigationService.GoBack();
                    }

                    PageTitle.Text = "edit";
                    button.Content = "Edit";
                    remove.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    PageTitle.Text = "add";
                    button.Content = "Add";
                }


            }



        }



        private void macFocused(object sender, RoutedEventArgs e)
        {
            if (mac.Text == "eg. 01:23:45:67:89:AB")
            {
                mac.Text = "";
            }
        }

        private void macLostFocus(object sender, RoutedEventArgs e)
        {
            if(mac.Text == "")
            {
                mac.Text = "eg. 01:23:45:67:89:AB";
            }
        }

        private void ipFocused(object sender, RoutedEventArgs e)
        {
            if (ip.Text == "eg. 127.0.0.1")
            {
                ip.Text = "";
            }
        }

        private void ipLostFocus(object sender, RoutedEventArgs e)
        {
            if (ip.Text == "")
            {
                ip.Text = "eg. 127.0.0.1";
            }
        }

        private void nameFocused(object sender, RoutedEventArgs e)
        {
            if (name.Text == "eg. HOME")
            {
                name.Text = "";
            }
        }

        private void nameLostFocus(object sender, RoutedEventArgs e)
        {
            if (name.Text == "")
            {
                name.Text = "eg. HOME";
            }
        }

        private void buttonClicked(object sender, RoutedEventArgs e)
        {
            // Add or edit is chosen from the label set in OnNavigatedTo; any label other than
            // "Add" edits the entry named by computerToEdit.
            String buttonText = button.Content as string;

            bool result;

            if (buttonText == "Add")
            {
                result = App.comps.addComputer(new Computer(name.Text, ip.Text, mac.Text));
            }
            else
            {
                result = App.comps.editComputer(computerToEdit, name.Text, ip.Text, mac.Text);
            }



            // False means Computers already showed why, for example "Name is already taken.", so
            // the page stays open for the user to correct the fields.
            if (result == true)
            {
                // With no back entry, the list page is opened directly rather than calling GoBack.
                if (NavigationService.CanGoBack)
                {
                    NavigationService.GoBack();
                }
                else
                {
                    NavigationService.Navigate(new Uri("/ComputersPage.xaml", UriKind.RelativeOrAbsolute));
                }
            }
        }

        private void removeClicked(object sender, RoutedEventArgs r)
        {
            // Removes the entry and rewrites computers.json, then leaves the page the same way
            // buttonClicked does.
            App.comps.removeComputer(computerToEdit);



            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
            else
            {
                NavigationService.Navigate(new Uri("/ComputersPage.xaml", UriKind.RelativeOrAbsolute));
            }
        }
    }
}
