/*
 * Names the three phases a game round can be in.
 */
namespace Labyrinth
{
    public enum GameState
    {
        Run,
        Starting,
        Completed
    }
}
