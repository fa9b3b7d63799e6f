/*
 * Lists the game's states, from initializing to game over and paused.
 */
namespace Project.Core
{
    public enum GameState
    {
        None,
        Initializing,
        ShiftActive,
        ShiftEnded,
        GameOver,
        Paused
    }
}
