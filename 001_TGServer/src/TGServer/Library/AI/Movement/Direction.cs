/*
 * Four grid directions for the AI movement code.
 */
namespace TGServer.Library.AI.Movement
{
    public enum Direction
    {
        Left,
        Right,
        Up,
        Down
    }
}
