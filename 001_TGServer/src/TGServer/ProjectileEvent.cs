/*
 * Describes one delayed hit: where it lands, its blast radius and damage, who fired it, whether it
 * is a mine, when it was created and how long it waits. The copy constructor copies each field one
 * by one, and owner is a reference, so a copy shares the same Tank.
 */
using Microsoft.Xna.Framework;

namespace TGServer
{
    public class ProjectileEvent
    {
        public uint uid;
        public double createTime;
        public double delay;
        public FVector2 pos;
        public float radius;
        public float damage;
        public TGServer.Library.Tank owner;
        public bool isMine;

        public ProjectileEvent() { }

        public ProjectileEvent(ProjectileEvent previousProjectileEvent)
        {
            this.uid = previousProjectileEvent.uid;
            this.createTime = previousProjectileEvent.createTime;
            this.delay = previousProjectileEvent.delay;
            this.pos = previousProjectileEvent.pos;
            this.radius = previousProjectileEvent.radius;
            this.damage = previousProjectileEvent.damage;
            this.owner = previousProjectileEvent.owner;
            this.isMine = previousProjectileEvent.isMine;
        }

    }
}
