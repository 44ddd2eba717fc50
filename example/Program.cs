using System;
using System.IO;

namespace Example
{
    /// <summary>
    /// dotnet run --project example [-- [--data DIR] [--ar] [SCRIPT]]
    /// Boots the game at the splash screen (--ar: on the SteamAR platform, with its room) and reads
    /// one command a line from SCRIPT or standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            string script = null;
            bool ar = false;
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else if (args[i] == "--ar")
                {
                    ar = true;
                }
                else if (args[i] == "--help" || args[i] == "-h")
                {
                    Console.WriteLine("usage: dotnet run --project example [-- [--data DIR] [--ar] [SCRIPT]]");
                    Console.WriteLine("commands: head x y z [yaw pitch roll] | hand left|right x y z [yaw pitch roll] |");
                    Console.WriteLine("  press|release trigger|menu|menu2|touchpad [left|right] | point NAME | key NAME |");
                    Console.WriteLine("  focus lost|back | wait N | wait Ns | quit");
                    return 0;
                }
                else
                {
                    script = args[i];
                }
            }

            var host = new Host();
            host.Boot(data, ar);
            if (script != null)
            {
                using (var reader = new StreamReader(script))
                {
                    host.RunScript(reader);
                }
            }
            else
            {
                host.RunScript(Console.In);
            }
            return 0;
        }
    }
}
