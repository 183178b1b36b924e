/*
 * Abstract base for movement behaviours: it holds the moved Position, a step Speed defaulting to
 * 1, and an abstract per-update step.
 */
namespace TGServer.Library.AI.Movement
{
    public abstract class BaseMovement
    {
        public Position Position { get; set; }
        protected int Speed;

        protected BaseMovement(Position position)
        {
            Position = position;
            Speed = 1;
        }
        public abstract void Update(double gameTime);
    }
}
