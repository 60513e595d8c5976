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
        Assert.Equal("/MainPage.xaml\nPageTitle: pc waker\ncomboBox:\nwakeButton: Wake\ncomputersButton: Computers\n", phone.Screen());

        Save(("HOME", "127.0.0.1", "01:23:45:67:89:AB"), ("WORK", "localhost", "0123456789AB"));
        var again = new Phone();
        again.Start();
        Assert.Equal("/MainPage.xaml\nPageTitle: pc waker\ncomboBox:\n  [x] HOME\n  [ ] WORK\nwakeButton: Wake\ncomputersButton: Computers\n", again.Screen());
    }
}
