using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace PCWaker
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// Name of the SocketError reported by completed. The empty string means the send is still
        /// pending.
        /// </summary>
        private string sendResult;       

        // Constructor
        public MainPage()
        {
            InitializeComponent();
        }



        /// <summary>
        /// Sends a wake-up packet for the selected machine over UDP to port 9. It does nothing when
        /// no machine is selected.
        /// </summary>
        private void wakeButton_Click(object sender, RoutedEventArgs e)
        {
            //get chosen computer info
            ComboBoxItem compSelected = comboBox.SelectedItem as ComboBoxItem;
            if (compSelected == null)
            {
                return;
            }
            String selectedCompName = compSelected.Content as string;
            String ip = App.comps.getComputer(selectedCompName).ip;
            // Port 9 is the discard port, the one commonly used for wake-on-LAN.
            int port = 9;
            byte[] mac = null;
            try
            {
                // The ArgumentNullException thrown for an empty mac derives from
                // ArgumentException, so it is caught here too.
                mac = parseMacString(App.comps.getComputer(selectedCompName).mac);
            }
            catch (ArgumentException)
            {
                MessageBox.Show("Mac address not correctly formatted.");
                return;
            }



            int i;
            int j;


            //magic packet byte order: 6x255 + 16x mac address, delivered using UDP
            byte[] magicPacket = new byte[102];
            // The packet is 6 bytes of 255 followed by 16 copies of the 6-byte hardware address: 6
            // + 16 * 6 = 102 bytes.
            for (i = 0; i < 6; i++)
            {
                magicPacket[i] = 255;
            }

            // i starts at 1, so the copies fill offsets 6 to 101; i = 16 writes bytes 96 to 101.
            for (i = 1; i < 17; i++)
            {
                for (j = 0; j < 6; j++)
                {
                    magicPacket[i * 6 + j] = mac[j];
                }
            }


            //create a socket
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);


            //create SocketAsyncEventArgs, assign end point, call back and socket etc. 
            SocketAsyncEventArgs sendArgs = new SocketAsyncEventArgs();
            sendArgs.Completed += new EventHandler<SocketAsyncEventArgs>(completed);
            sendArgs.UserToken = socket;
            sendArgs.SetBuffer(magicPacket, 0, magicPacket.Length);



            //send packet and wait for result
            sendResult = "";
            try
            {
                // SendToAsync takes no DnsEndPoint, so the stored ip text, a host name or an address
                // string, is resolved to an IPv4 address, as the socket is InterNetwork. Text with
                // no IPv4 address, such as an IPv6 one, gives an empty array and HostNotFound.
                sendArgs.RemoteEndPoint = new IPEndPoint(Dns.GetHostAddresses(ip, AddressFamily.InterNetwork)[0], port);
                // A send that completes at once returns false and raises no Completed.
                if (!socket.SendToAsync(sendArgs))
                {
                    completed(socket, sendArgs);
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is IndexOutOfRangeException)
            {
                sendResult = "HostNotFound";
            }
            // Waits until completed stores a non-empty result. SocketError names are never empty,
            // so any outcome ends the loop.
            while(sendResult.Equals(""))
            {
                System.Threading.Thread.Sleep(5);
            }
            socket.Close();
            sendArgs.Dispose();


            //handle result
            if (sendResult == "HostNotFound")
            {
                MessageBox.Show("Couldn't find " + ip + ".");
            }
            else if (sendResult != "Success")
            {
                MessageBox.Show("Couldn't send the magic wakeup package. No network connection?");
            }
            else
            {
                MessageBox.Show("Magic wakeup package sent successfully!");
            }
        }

        private void completed(object sender, SocketAsyncEventArgs saea)
        {
            sendResult = saea.SocketError.ToString();
        }



        private void computersButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/ComputersPage.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Rebuilds the combo box on every visit, so machines added, edited or removed on other
        /// pages show up on return. The order follows the dictionary's enumeration.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            List<Computer> comps = App.comps.getComputers();
            ItemCollection items = comboBox.Items;
            items.Clear();
            
            for(int i = 0; i < comps.Count; i++)
            {
                ComboBoxItem newItem = new ComboBoxItem() { Content = comps[i].name, HorizontalAlignment = HorizontalAlignment.Center, Padding = new Thickness(0, 10, 0, 10) };
                items.Add(newItem);
                // Selects the first machine. With an empty list nothing is selected, and Wake
                // returns early.
                comboBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Accepts 00:11:22:33:44:55, 00-11-22-33-44-55, 0011.2233.4455 and 001122334455. For
        /// example, "0011.2233.4455" splits into three groups of four hex digits, giving the bytes
        /// 00 11 22 33 44 55.
        /// </summary>
        private static byte[] parseMacString(string mac)
        {
            if (string.IsNullOrEmpty(mac))
            {
                throw new ArgumentNullException("mac");
            }

            int i;
            int j;
            int k;
            byte[] macBytes = new byte[6];

            try
            {
                //The accepted mac address formats are 00:11:22:33:44:55 and 00-11-22-33-44-55
                String[] byteStrings = mac.Split(new Char[] { ':', '-' });

                // Both ':' and '-' are split on together, so a mix of the two still gives six
                // parts.
                if (byteStrings.Length != 6)
                {
                    //Mac address contained delimiters other than : or -. The correct ones are 00:11:22:33:44:56 and 00-11-22-33-44-55
                    //The acceptable formats after '.':  0011.2233.4455 and 001122334455
                    byteStrings = mac.Split('.');
                    if (byteStrings.Length == 3)
                    {
                        //handles the case where the format was 0011.2233.4455
                        for (i = 0; i < 3; i++)
                        {
                            macBytes[i * 2] = byte.Parse(byteStrings[i].Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                            macBytes[i * 2 + 1] = byte.Parse(byteStrings[i].Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                        }
                    }
                    else
                    {
                        //Mac address either didn't contain delimiters between bytes (001122334455), or contained multiple different delimiters,
                        //or the format is otherwise incorrect. Tries to decipher it.
                        for (j = 0; j < 12; j += 2)
                        {
                            // The fallback reads the first 12 characters as six hex pairs. Extra
                            // characters are ignored, and shorter input throws.
                            macBytes[j / 2] = byte.Parse(mac.Substring(j, 2), System.Globalization.NumberStyles.HexNumber);
                        }
                    }
                }
                else
                {
                    //The mac address had only one kind of delimiter, which is the acceptable one
                    for (k = 0; k < 6; k++)
                    {
                        // Each part is parsed as hex, so "5" becomes 0x05; a part above FF
                        // overflows and throws.
                        macBytes[k] = byte.Parse(byteStrings[k], System.Globalization.NumberStyles.HexNumber);
                    }
                }
            }
            catch
            {
                // Every parse failure is turned into ArgumentException, which is the only type
                // wakeButton_Click catches.
                throw new ArgumentException("Argument doesn't have the correct format: " + mac, "mac");
            }


            return macBytes;
        }
    }
}
