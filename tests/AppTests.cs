/*
 * Drives the app through PhoneHost's Phone as a user would, with tap, type, pick, back and switch
 * commands, and checks the text screen, the messages shown, computers.json in isolated storage and
 * the UDP packets that reach loopback port 9. Each test starts with no file and no messages. Save
 * writes machines before Start or a switch, when the app is expected to read them from the file.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PCWaker;
using PhoneHost;
using Xunit;

// The app keeps its list in a static field and in one file, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AppTests
{
    readonly Phone phone = new Phone();

    /// <summary>
    /// Runs before each test. Messages is the static MessageBox.Shown list, so without Clear a test
    /// would see the messages of the tests before it.
    /// </summary>
    public AppTests()
    {
        IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
        if (store.FileExists("computers.json")) store.DeleteFile("computers.json");
        phone.Messages.Clear();
    }

    /// <summary>Saves machines to computers.json as the app saves them.</summary>
    static void Save(params (string name, string ip, string mac)[] machines)
    {
        var computers = new Computers();
        foreach (var m in machines) computers.addComputer(new Computer(m.name, m.ip, m.mac));
    }

    [Fact]
    public void Launch_ShowsSavedMachinesWithTheFirstSelected()
    {
        phone.Start();
        // With no machines the picker still gets its line, "comboBox:", but no item lines under
        // it.
        Assert.Equal("/MainPage.xaml\nPageTitle: pc waker\ncomboBox:\nwakeButton: Wake\ncomputersButton: Computers\n", phone.Screen());

        Save(("HOME", "127.0.0.1", "01:23:45:67:89:AB"), ("WORK", "localhost", "0123456789AB"));
        var again = new Phone();
        again.Start();
        Assert.Equal("/MainPage.xaml\nPageTitle: pc waker\ncomboBox:\n  [x] HOME\n  [ ] WORK\nwakeButton: Wake\ncomputersButton: Computers\n", again.Screen());

        // Cuts the saved file to 30 bytes so its JSON breaks off; the restart is expected to show
        // an empty picker rather than fail.
        using (var file = IsolatedStorageFile.GetUserStoreForApplication().OpenFile("computers.json", FileMode.Open)) file.SetLength(30);
        again.Start();
        Assert.Contains("comboBox:\nwakeButton", again.Screen());
    }

    /// <summary>
    /// Wake-on-LAN magic packet: six 0xFF bytes, then the six MAC bytes repeated 16 times, 6 + 16 ×
    /// 6 = 102 bytes.
    /// </summary>
    static readonly byte[] MagicPacket =
        Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(new byte[] { 0x01, 0x23, 0x45, 0x67, 0x89, 0xAB }, 16).SelectMany(b => b)).ToArray();

    /// <summary>
    /// Listens on loopback UDP port 9, where the packets are expected; the 5000 ms timeout makes
    /// Received throw instead of waiting forever.
    /// </summary>
    static UdpClient Listener() => new UdpClient(new IPEndPoint(IPAddress.Loopback, 9)) { Client = { ReceiveTimeout = 5000 } };

    static byte[] Received(UdpClient listener)
    {
        IPEndPoint from = null;
        return listener.Receive(ref from);
    }

    [Fact]
    public void Wake_SendsTheMagicPacketToTheSelectedMachine()
    {
        Save(("HOME", "127.0.0.1", "01:23:45:67:89:AB"));
        using UdpClient listener = Listener();
        phone.Start();
        // "Wake" finds the button by its content, since its x:Name is wakeButton.
        phone.Do("tap Wake");
        Assert.Equal(["Magic wakeup package sent successfully!"], phone.Messages);
        Assert.Equal(MagicPacket, Received(listener));
    }

    [Fact]
    public void Wake_ReadsEachMacFormat_AndSendsNothingForAMalformedOne()
    {
        // The same MAC in colon, dash, dotted and bare form, then a three-byte one and the add
        // page's hint text, which are expected to send nothing.
        Save(("COLON", "localhost", "01:23:45:67:89:AB"), ("DASH", "localhost", "01-23-45-67-89-AB"), ("DOT", "localhost", "0123.4567.89AB"),
            ("BARE", "localhost", "0123456789AB"), ("SHORT", "localhost", "01:23:45"), ("UNTYPED", "localhost", "eg. 01:23:45:67:89:AB"));
        using UdpClient listener = Listener();
        phone.Start();
        for (int i = 0; i < 6; i++)
        {
            phone.Do("pick comboBox " + i);
            phone.Do("tap Wake");
            if (i < 4) Assert.Equal(MagicPacket, Received(listener));
        }
        // No packet is waiting, so neither of the last two picks sent one.
        Assert.Equal(0, listener.Available);
        Assert.Equal(["Magic wakeup package sent successfully!", "Magic wakeup package sent successfully!", "Magic wakeup package sent successfully!",
            "Magic wakeup package sent successfully!", "Mac address not correctly formatted.", "Mac address not correctly formatted."], phone.Messages);
    }

    [Fact]
    public void Wake_DoesNothingWithoutAMachine_AndReportsAnUnknownHost()
    {
        phone.Start();
        phone.Do("tap Wake");
        Assert.Empty(phone.Messages);

        // The .invalid domain never resolves; the IPv6 loopback ::1 is expected to be reported the
        // same way.
        Save(("FAR", "nosuchhost.invalid", "01:23:45:67:89:AB"), ("V6", "::1", "01:23:45:67:89:AB"));
        phone.Start();
        // The first machine, FAR, is selected at start; the pick then moves to V6.
        phone.Do("tap Wake");
        phone.Do("pick comboBox 1");
        phone.Do("tap Wake");
        Assert.Equal(["Couldn't find nosuchhost.invalid.", "Couldn't find ::1."], phone.Messages);
    }

    static string SavedFile()
    {
        using var reader = new StreamReader(IsolatedStorageFile.GetUserStoreForApplication().OpenFile("computers.json", FileMode.Open));
        return reader.ReadToEnd();
    }

    [Fact]
    public void List_ShowsEveryMachineWithTheFirstSelected_AndBackReturnsToThePicker()
    {
        Save(("HOME", "127.0.0.1", "01:23:45:67:89:AB"), ("WORK", "localhost", "0123456789AB"));
        phone.Start();
        phone.Do("tap Computers");
        // The Edit button has no x:Name, so its line carries no label.
        Assert.Equal("/ComputersPage.xaml\nApplicationTitle: PC WAKER\nPageTitle: computers\ncomputerList:\n  [x] HOME\n  [ ] WORK\naddButton: Add\nEdit\n", phone.Screen());
        phone.Do("back");
        Assert.Contains("comboBox:\n  [x] HOME\n  [ ] WORK\n", phone.Screen());
    }

    [Fact]
    public void Add_SavesANewName_AndStaysOnATakenOne()
    {
        phone.Start();
        phone.Do("tap Computers");
        phone.Do("tap Add");
        phone.Do("type name HOME");
        phone.Do("type ip 127.0.0.1");
        // With nothing after the name, Text is set to "" between GotFocus and LostFocus, and the
        // box is expected to show the hint again.
        phone.Do("type mac ");
        Assert.Equal("/AddEditPage.xaml?choice=add\nApplicationTitle: PC WAKER\nPageTitle: add\nnameTextBox: Name\nname: HOME\nIP address\nip: 127.0.0.1\nMAC address\nmac: eg. 01:23:45:67:89:AB\nbutton: Add\n", phone.Screen());
        phone.Do("type mac 0123456789AB");
        phone.Do("tap Add");
        Assert.Contains("computerList:\n  [x] HOME\n", phone.Screen());
        // The file keeps each machine under its name as key, with the MAC as typed.
        Assert.Equal("{\"computers\":[{\"Key\":\"HOME\",\"Value\":{\"ip\":\"127.0.0.1\",\"mac\":\"0123456789AB\",\"name\":\"HOME\"}}]}", SavedFile());

        // Back on the list, a second add with the taken name HOME shows the message and leaves the
        // add page open.
        phone.Do("tap Add");
        phone.Do("type name HOME");
        phone.Do("tap Add");
        Assert.Equal(["Name is already taken."], phone.Messages);
        Assert.StartsWith("/AddEditPage.xaml?choice=add\n", phone.Screen());
    }

    [Fact]
    public void Edit_DoesNothingOnAnEmptyList_AndSavesARenamedMachine()
    {
        phone.Start();
        phone.Do("tap Computers");
        phone.Do("tap Edit");
        Assert.StartsWith("/ComputersPage.xaml\n", phone.Screen());

        Save(("MY PC", "127.0.0.1", "01:23:45:67:89:AB"), ("WORK", "localhost", "0123456789AB"));
        phone.Start();
        phone.Do("tap Computers");
        phone.Do("tap Edit");
        // The space in MY PC travels as %20 in the query; the frame unescapes it, so the name box
        // shows MY PC.
        Assert.Equal("/AddEditPage.xaml?choice=edit&name=MY%20PC\nApplicationTitle: PC WAKER\nPageTitle: edit\nnameTextBox: Name\nname: MY PC\nIP address\nip: 127.0.0.1\nMAC address\nmac: 01:23:45:67:89:AB\nbutton: Edit\nremove: Remove\n", phone.Screen());
        phone.Do("type name HOME");
        phone.Do("type ip localhost");
        phone.Do("tap Edit");
        Assert.Contains("computerList:\n  [x] HOME\n  [ ] WORK\n", phone.Screen());
        string saved = SavedFile();
        Assert.StartsWith("{\"computers\":[{\"Key\":\"HOME\",\"Value\":{\"ip\":\"localhost\",\"mac\":\"01:23:45:67:89:AB\",\"name\":\"HOME\"}},{\"Key\":\"WORK\"", saved);

        phone.Do("tap Edit");
        phone.Do("type name WORK");
        phone.Do("tap Edit");
        Assert.Equal(["Name is already taken."], phone.Messages);
        Assert.StartsWith("/AddEditPage.xaml?choice=edit&name=HOME\n", phone.Screen());
        Assert.Equal(saved, SavedFile());
    }

    [Fact]
    public void Remove_DeletesTheMachineFromTheListAndTheFile()
    {
        Save(("HOME", "127.0.0.1", "01:23:45:67:89:AB"), ("WORK", "localhost", "0123456789AB"));
        phone.Start();
        phone.Do("tap Computers");
        phone.Do("tap Edit");
        phone.Do("tap Remove");
        Assert.Contains("computerList:\n  [x] WORK\naddButton", phone.Screen());
        Assert.DoesNotContain("HOME", SavedFile());
    }

    [Fact]
    public void Kept_ARestartShowsTheList_AndASwitchReloadsItFromTheFile()
    {
        phone.Start();
        phone.Do("tap Computers");
        phone.Do("tap Add");
        phone.Do("type name HOME");
        phone.Do("tap Add");
        phone.Do("back");
        phone.Do("back");
        // From the list, one back reaches the main page and the next closes the app, which holds
        // only if saving on the add page did not leave that page on the back stack.
        Assert.True(phone.Closed);
        phone.Start();
        Assert.Contains("comboBox:\n  [x] HOME\nwakeButton", phone.Screen());

        phone.Do("tap Computers");
        // The file is changed while the list page shows; switch raises Deactivated and Activated
        // and shows the page again, which is expected to list WORK alone.
        Save(("WORK", "localhost", "0123456789AB"));
        phone.Do("switch");
        Assert.Contains("computerList:\n  [x] WORK\naddButton", phone.Screen());
    }
}
