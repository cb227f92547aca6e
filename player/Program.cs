using System;
using UnityEngine;

namespace Player
{
    /// <summary>
    /// dotnet run --project player -- [--platform NAME] [--data DIR] [--free] [--scene NAME]
    /// then one command a line on standard input (see the README).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Options options = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--platform": options.Platform = Enum.Parse<RuntimePlatform>(args[++i]); break;
                    case "--data": options.DataPath = args[++i]; break;
                    case "--free": options.Free = true; break;
                    case "--scene": options.Scene = args[++i]; break;
                    default:
                        Console.Error.WriteLine("usage: player [--platform NAME] [--data DIR] [--free] [--scene NAME]");
                        return 2;
                }
            }
            Session session = new Session(options, Console.WriteLine);
            string line;
            while (!session.Ended && (line = Console.ReadLine()) != null)
            {
                session.Run(line);
            }
            return 0;
        }
    }
}
