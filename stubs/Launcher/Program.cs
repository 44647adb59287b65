// Stand-in for the phone's owner at a console: starts quareTo on the device launcher, prints the screen
// and then reads one command a line (see README), printing the screen after each.
using System;
using System.IO;

namespace quareTo.Launcher
{
    public static class Program
    {
        /// <summary>Options: --data DIR (the app's data folder), --night, --landscape, --sdk N, --fingerprint (an enrolled finger), --deny (refuse permissions).</summary>
        public static int Main(string[] args)
        {
            var data = Path.Combine(Path.GetTempPath(), "quareTo-device");
            var settings = new DeviceSettings();
            for (var i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--data": data = args[++i]; break;
                    case "--night": settings.Night = true; break;
                    case "--landscape": settings.Landscape = true; break;
                    case "--sdk": settings.SdkInt = int.Parse(args[++i]); break;
                    case "--fingerprint": settings.EnrolledFingerprints = true; break;
                    case "--deny": settings.GrantPermissions = false; break;
                    default:
                        Console.Error.WriteLine("unknown option " + args[i]);
                        return 2;
                }
            }
            var device = new Device(data, settings);
            Console.WriteLine(device.Screen());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + line.Trim());
                try
                {
                    Console.WriteLine(device.Execute(line));
                }
                catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
                {
                    Console.WriteLine("! " + e.Message);
                }
            }
            return 0;
        }
    }
}
