using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using melnefen.graphics;
using Xunit;

namespace sedohr.tests
{
    [Collection("game")]
    public class TitleTests
    {
        private readonly GameFixture _fixture;

        public TitleTests(GameFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void DownMovesTheRedHighlight()
        {
            _fixture.run(() =>
            {
                GameStateManager manager = _fixture.Manager;
                GameState title = manager.getGameState(TitleGameState.GAME_STATE_NAME);
                manager.getInput().current[0].down = ButtonState.Pressed;
                manager.getInput().previous[0].down = ButtonState.Released;
                title.update(GameFixture.frame());
                manager.getInput().current[0].down = ButtonState.Released;
                Assert.Equal(Color.Red, GuiManager.getSingleton.getMessage("help").color);
                Assert.Equal(Color.Yellow, GuiManager.getSingleton.getMessage("play").color);
            });
        }
    }
}
