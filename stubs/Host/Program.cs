// The host's start: boots the app on the phone stand-in and runs the text screen on standard
// input, one command a line, until "quit" or the end of the input.
using System;
using System.IO;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "companion-host");
            string server = null;
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") dataFolder = args[i + 1];
                else if (args[i] == "--server") server = args[i + 1];
                else if (args[i] == "--version") Xamarin.Essentials.StandIn.DeviceState.VersionString = args[i + 1];
            }

            // What the app hands the phone (clipboard, share sheet, browser, launcher) is shown as it happens.
            Xamarin.Essentials.StandIn.DeviceState.Handed += (kind, text) => Console.WriteLine("<< " + kind + ": " + text.Replace("\n", " | "));
            var phone = Phone.Boot(dataFolder, server);
            var screen = new TextScreen(() => Phone.Current);
            Console.Write(screen.Render());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                Console.WriteLine("> " + line);
                Console.Write(screen.Execute(line));
            }
            Phone.Current?.Sleep();
            return 0;
        }
    }
}
