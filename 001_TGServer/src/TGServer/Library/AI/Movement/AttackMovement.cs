/*
 * Moves an enemy toward the nearest player. Each time accumulated time exceeds _frequency, it
 * picks the closest player in the shared list. On other updates it steps Speed along each axis
 * toward that target.
 */
using System.Collections.Generic;
using TGServer.Library.Utils;

namespace TGServer.Library.AI.Movement
{
    public class AttackMovement : BaseMovement
    {
        private readonly List<Player> _players;
        private Player _targetPlayer;
        private double _frequency;
        private double _counter;

        public AttackMovement(Position position, List<Player> players) : base(position)
        {
            _players = players;
            _frequency = 1000.00;
            // Starts above _frequency so the first Update picks a target at once.
            _counter = _frequency + 1;
        }

        public override void Update(double gameTime)
        {
            _counter += gameTime;
            double closestDistance = int.MaxValue;
            // A retarget tick does not move. An empty list leaves the previous target in place.
            if (_counter > _frequency)
            {

                _counter = 0;
                foreach (var player in _players)
                {
                    var dis = GeneralFunctions.Distance(Position, player.Position);
                    if (dis < closestDistance)
                    {
                        closestDistance = dis;
                        _targetPlayer = player;
                    }
                }
            }
            else if (_targetPlayer != null)
            {
                // Each axis moves independently by Speed, so the path runs diagonal until one axis
                // lines up.
                if (_targetPlayer.Position.XPosition > Position.XPosition)
                {
                    Position.XPosition += Speed;
                }
                else if (_targetPlayer.Position.XPosition < Position.XPosition)
                {
                    Position.XPosition -= Speed;
                }

                if (_targetPlayer.Position.YPosition > Position.YPosition)
                {
                    Position.YPosition += Speed;
                }
                else if (_targetPlayer.Position.YPosition < Position.YPosition)
                {
                    Position.YPosition -= Speed;
                }
            }
        }
    }
}
