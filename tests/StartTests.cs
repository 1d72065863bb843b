// The first scene loads the save and moves on; the main menu's buttons.
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void LogoSceneMovesOnToTheMainMenuByItself()
    {
        using (var game = new Game())
        {
            game.Run("wait 4");
            Assert.Equal(new[] { "scene LogoScene", "scene MainMenuScene" }, game.Lines.Where(l => l.StartsWith("scene")));
            Assert.NotNull(Reg.Instance);
            Assert.True(Reg.Instance.Tutorial_Enabled);
        }
    }
}
