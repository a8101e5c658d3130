/*
 * Drives the title menu one frame at a time: press gives the menu player's button a fresh edge
 * through the fixture, updates the top state, and then lets the manager run. The checks read
 * GuiManager's messages directly and its sprites through the private _sprites field. Every test
 * shares one game, so each one steps the highlight back to "play" before it ends.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using melnefen.graphics;
using rhodes.input;
using Xunit;

namespace sedohr.tests
{
    /// <summary>
    /// The title menu and the How to Play and Credits screens it opens, driven through the menu
    /// player's input as the game drives them. Each test starts and ends on the title with
    /// "Play Game" highlighted.
    /// </summary>
    [Collection("game")]
    public class TitleTests
    {
        /// <summary>
        /// The order of the menu entries as the arrows walk it: down goes play, help, credits,
        /// exit, and up from play wraps to exit.
        /// </summary>
        private static readonly string[] MENU = { "play", "help", "credits", "exit" };

        private readonly GameFixture _fixture;

        public TitleTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        private GameStateManager manager
        {
            get { return _fixture.Manager; }
        }

        /// <summary>
        /// One frame with the menu player's button just pressed: the top state updates, then the
        /// manager draws it.
        /// </summary>
        private void press(string button)
        {
            _fixture.press(button);
            manager.run();
        }

        private static Message message(string name)
        {
            return GuiManager.getSingleton.getMessage(name);
        }

        /// <summary>
        /// Reads GuiManager's private sprite table; the indexer throws KeyNotFoundException for a
        /// name that is not registered.
        /// </summary>
        private static Sprite sprite(string name)
        {
            Dictionary<string, Sprite> sprites = (Dictionary<string, Sprite>)typeof(GuiManager)
                .GetField("_sprites", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GuiManager.getSingleton);
            return sprites[name];
        }

        /// <summary>
        /// The title is on top with its background and four entries shown, only the given one red.
        /// </summary>
        private void assertTitle(string red)
        {
            Assert.IsType<TitleGameState>(_fixture.top());
            Assert.True(sprite(TitleGameState.GAME_STATE_NAME).Visible);
            foreach (string entry in MENU)
            {
                Assert.True(message(entry).visible);
                Assert.Equal(entry == red ? Color.Red : Color.Yellow, message(entry).color);
            }
        }

        /// <summary>
        /// Once How to Play or Credits opens, the title background and all four entries must be
        /// hidden.
        /// </summary>
        private static void assertTitleHidden()
        {
            Assert.False(sprite(TitleGameState.GAME_STATE_NAME).Visible);
            foreach (string entry in MENU)
            {
                Assert.False(message(entry).visible);
            }
        }

        [Fact]
        public void HeldF11TogglesFullScreenOncePerPress()
        {
            // Runs on the game's thread with the title on top; the helper leaves full screen as it
            // found it.
            _fixture.run(() => GameFixture.assertF11TogglesOncePerPress(_fixture.top()));
        }

        [Fact]
        public void ArrowsMoveTheRedHighlightAndWrapBothWays()
        {
            _fixture.run(() =>
            {
                assertTitle("play");
                // Up from "play" wraps to "exit" and down wraps back; then down, down reaches
                // "credits", and up, up returns to "play".
                press("up");
                assertTitle("exit");
                press("down");
                assertTitle("play");
                press("down");
                assertTitle("help");
                press("down");
                assertTitle("credits");
                press("up");
                press("up");
                assertTitle("play");
            });
        }

        [Fact]
        public void HowToPlayOpensAndItsBackReturnsToTheTitle()
        {
            _fixture.run(() =>
            {
                press("down");
                // Here pause confirms the highlighted entry, "help", and pushes HelpGameState,
                // whose only entry, "back", is shown red.
                press("pause");
                Assert.IsType<HelpGameState>(_fixture.top());
                assertTitleHidden();
                Assert.True(sprite("helpbackground").Visible);
                Assert.True(sprite("helpcontroller").Visible);
                Assert.True(message("howToWin").visible);
                Assert.True(message("back").visible);
                Assert.Equal(Color.Red, message("back").color);

                // Pause on "back" returns to the title with "help" still highlighted, and the up
                // press moves it back to "play" for the next test.
                press("pause");
                assertTitle("help");
                Assert.False(sprite("helpbackground").Visible);
                Assert.False(message("howToWin").visible);
                Assert.False(message("back").visible);
                press("up");
            });
        }

        [Fact]
        public void CreditsOpenAndTheirBackReturnsToTheTitle()
        {
            _fixture.run(() =>
            {
                press("down");
                press("down");
                press("pause");
                Assert.IsType<CreditGameState>(_fixture.top());
                assertTitleHidden();
                Assert.True(sprite("creditbackground").Visible);
                Assert.True(message("creditinfo").visible);
                Assert.True(message("creditback").visible);
                Assert.Equal(Color.Red, message("creditback").color);

                press("pause");
                assertTitle("credits");
                Assert.False(sprite("creditbackground").Visible);
                Assert.False(message("creditinfo").visible);
                Assert.False(message("creditback").visible);
                // Two up presses move the highlight from "credits" back to "play".
                press("up");
                press("up");
            });
        }

        [Fact]
        public void ExitShutsTheManagerDown()
        {
            _fixture.run(() =>
            {
                // Up wraps to "exit", and pause selects it, which sets Shutdown and makes update
                // return false.
                press("up");
                press("pause");
                Assert.True(manager.Shutdown);
                Assert.False(manager.update(GameFixture.frame()));

                // Clears the private shutdown flag so the shared game keeps running for the other
                // tests; then down wraps from "exit" back to "play".
                typeof(GameStateManager).GetField("_shutdown", BindingFlags.NonPublic | BindingFlags.Instance)
                    .SetValue(manager, false);
                press("down");
                assertTitle("play");
            });
        }
    }
}
