// Console host: starts the level select and plays the commands read from standard input, one a line.
// The PlayerPrefs file is ./climber-prefs.json unless the first argument or CLIMBER_PREFS names another.
using System;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefs = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("CLIMBER_PREFS");
            var game = Game.Start(string.IsNullOrEmpty(prefs) ? null : prefs);
            Console.WriteLine("Level select ready. Commands: level NAME [ARGS], wait SECONDS, tap NAME, key NAME, orient NAME, show NAME, debug CODE, option NAME [VALUE]");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                game.Execute(line); // log lines reach the console as they come
                Console.WriteLine(game.LastAnswer);
            }
        }
    }
}
