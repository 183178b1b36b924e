/*
 * Moves an enemy Speed per update in one direction and picks a new random direction each time
 * accumulated time exceeds 200.
 */
using System;


namespace TGServer.Library.AI.Movement
{
    internal class RandomMovement : BaseMovement
    {
        private double _frequency;
        private double _count;
        private Direction _direction;
        private Random _rnd;

        public RandomMovement(Position position) : base(position)
        {
            _frequency = 200;
            _count = 0;
            _rnd = new Random();
            // Next(0, 4) yields 0 to 3, one number for each Direction value.
            _direction = (Direction)_rnd.Next(0, 4);
            Speed = 1;
        }

        public override void Update(double gameTime)
        {
            _count += gameTime;

            // The counter resets after a new direction is drawn, so each direction lasts just over
            // 200 time units.
            if (_count > _frequency)
            {
                _direction = (Direction)_rnd.Next(0, 4);
                _count = 0;
            }

            switch (_direction)
            {
                case Direction.Left:
                    Position.XPosition -= Speed;
                    break;
                case Direction.Right:
                    Position.XPosition += Speed;
                    break;
                // Up lowers Y.
                case Direction.Up:
                    Position.YPosition -= Speed;
                    break;
                case Direction.Down:
                    Position.YPosition += Speed;
                    break;
                // Reached only for a Direction value outside the four cases.
                default:
                    throw new ArgumentOutOfRangeException();
            }

        }
    }
}
