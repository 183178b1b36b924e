using Microsoft.Xna.Framework;
using TGServer.Library;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// uid (9 bits), heading as a signed 8-bit fraction of 180 degrees.
    /// </summary>
    public class MoveCommand : Command
    {
        public override void Run()
        {
            uint uid = _inc.ReadUInt32(9);
            float angle = _inc.ReadSignedSingle(8);
            Tank tank = SenderTank(uid);
            if (tank != null)
                tank.curTargetAngle = MathHelper.ToRadians(angle * 180f);
        }
    }
}
