/*
 * An entity whose position is driven by a movement behaviour on each Update.
 */
using System;
using Lidgren.Network;
using TGServer.Library.AI.Movement;
using TGServer.Server;

namespace TGServer.Library
{
    public class Enemy : Entity
    {
        private static readonly Random IdRandom = new Random();
        public Enemy(int enemyId, Position position) : base(position)
        {
            EnemyId = enemyId;
            // One shared Random, so enemies made in the same tick draw different ids. Ids fall in 0
            // to 89999 and can repeat.
            UniqueId = IdRandom.Next(0, 90000);
            // RandomMovement gets the same Position object, so its changes move this enemy.
            BaseMovement = new RandomMovement(Position);
        }
        /// <summary>
        /// Leaves BaseMovement unset, so one has to be assigned before Update is called.
        /// </summary>
        public Enemy()
        {
            Position = new Position();
        }
        public int EnemyId { get; set; }
        public int UniqueId { get; set; }
        public BaseMovement BaseMovement { get; set; }

        public override void Update(double gameTime, GameRoom room)
        {
            BaseMovement.Update(gameTime);
        }
    }
}
