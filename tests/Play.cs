using System;
using System.IO;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A game started through the example's scene, played with the start's typed commands; what the
    /// game prints while they run is returned.
    /// </summary>
    public sealed class Play : IDisposable
    {
        public readonly string folder;
        public readonly Game game;
        // What the game printed while the scene was built and loaded.
        public readonly string started;
        readonly TextWriter console = Console.Out;

        public Play(bool newGame = true, string folder = null)
        {
            this.folder = folder ?? Directory.CreateTempSubdirectory("mtg").FullName;
            var output = new StringWriter();
            Console.SetOut(output);
            game = new Game(this.folder, newGame);
            Console.SetOut(console);
            started = output.ToString();
        }

        public PlayerController player => game.player;

        public string Run(params string[] commands)
        {
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                foreach (string command in commands)
                {
                    game.Run(command);
                }
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        public string state => player.currentState.GetType().Name;

        public void Dispose() => Console.SetOut(console);
    }
}
