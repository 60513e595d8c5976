// Stand-in for the phone itself: the console that starts the app, shows each page and reads one command a line.
using System;

namespace PhoneHost
{
    static class Program
    {
        static int Main()
        {
            var phone = new Phone();
            try
            {
                phone.Start();
                Console.Write(phone.Screen());
                for (string line; !phone.Closed && (line = Console.ReadLine()) != null;)
                {
                    try
                    {
                        phone.Do(line);
                    }
                    catch (ArgumentException ex) when (!phone.Closed)
                    {
                        Console.WriteLine(ex.Message);
                        continue;
                    }
                    if (!phone.Closed) Console.Write("\n" + phone.Screen());
                }
                phone.Close();
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine("The app ended on an unhandled exception: " + ex);
                return 1;
            }
        }
    }
}
