// The start program: stands in for the engine's player: reads the options, starts the game and
// feeds it one command a line from standard input until the input ends or the game quits.
using System;
using System.Globalization;

static class Program
{
    static int Main(string[] args)
    {
        string data = null;
        int seed = 0;
        bool debug = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
            else if (args[i] == "--seed" && i + 1 < args.Length) seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (args[i] == "--debug") debug = true;
            else { data = null; break; }
        }
        if (data == null)
        {
            Console.Error.WriteLine("usage: --data DIR [--seed N] [--debug] < commands");
            return 2;
        }

        var host = new GameHost(data, seed, debug, Console.Out);
        string line;
        while (!host.Quit && (line = Console.ReadLine()) != null)
        {
            host.Run(line);
        }
        return 0;
    }
}
