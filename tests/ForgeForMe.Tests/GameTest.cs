using System;
using System.IO;
using System.Linq;
using Launcher;
using TaleWorlds.CampaignSystem.GameMenus;
using TaleWorlds.MountAndBlade;
using Xunit;

// The tests share the game's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ForgeForMe.Tests
{
    // Loads the module once and starts a new game for each test, as the launcher does; captures the message log.
    public abstract class GameTest : IDisposable
    {
        /// <summary>
        /// Kept so that Dispose can restore the real console after the test.
        /// </summary>
        private readonly TextWriter _console = Console.Out;
        private readonly StringWriter _messages = new StringWriter();

        /// <summary>
        /// This runs once for the whole test run. Each test only starts a new game.
        /// </summary>
        static GameTest()
        {
            Module.LoadModule(AppContext.BaseDirectory);
        }

        protected GameTest()
        {
            // Output is redirected before StartGame, so the campaign start message lands in
            // Messages.
            Console.SetOut(_messages);
            GameLauncher.StartGame();
        }

        protected string Messages => _messages.ToString();

        protected static string[] Offered => GameMenu.Current.OfferedOptions.Select(option => option.Text).ToArray();

        protected static void Choose(params string[] optionTexts)
        {
            foreach (string optionText in optionTexts)
            {
                // Single fails the test when the option is not offered or is offered twice. Each
                // text is looked up in the menu that the previous choice led to.
                GameMenu.Current.OfferedOptions.Single(option => option.Text == optionText).Choose();
            }
        }

        public void Dispose()
        {
            Console.SetOut(_console);
        }
    }
}
