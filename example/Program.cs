using System;
using System.IO;

namespace Example
{
    /// <summary>
    /// The start: `dotnet run --project example -- [--new] [--save DIR]`, then one command per line on
    /// standard input (a file can be piped in).
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            bool newGame = Array.IndexOf(args, "--new") >= 0;
            int save = Array.IndexOf(args, "--save");
            string folder = save >= 0 ? args[save + 1] : Path.Combine(Path.GetTempPath(), "MagicTrickGame");
            var game = new Game(folder, newGame);
            Console.WriteLine("Scene loaded. Commands: wait N, move X Y, pedal|brake|jump|talk|tag|tada|grind|manual on|off, " +
                              "press NAME, revert, pause, help, spray left|right, save, restore, goto NAME, set CONTROL VALUE, " +
                              "overlay on|off, combine|uncombine NAME, status, quit");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!game.Run(line))
                    {
                        break;
                    }
                }
                catch (Exception e)
                {
                    // A mistyped name or value: the game goes on.
                    Console.WriteLine("Cannot run \"" + line + "\": " + e.Message);
                }
            }
        }
    }
}
