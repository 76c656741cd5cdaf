/*
 * Every screen or mode the game can be in, from splash and menus through play, bonus level and end
 * screens.
 */
namespace Arkanoid
{
    public enum GameState
    {
        SplashScreen,
        MenuScreen,
        ResolutionMenu,
        LoadGameMenu,
        SaveGameMenu,
        LevelScreen,
        PauseMenu,
        HighScores,
        SubmitScoreScreen,
        LifeLostScreen,
        GameOverScreen,
        YouWonScreen,
        Game,
        BonusLevel
    }
}
