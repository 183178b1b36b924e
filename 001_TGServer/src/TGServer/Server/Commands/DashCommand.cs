using TGServer.Library;

namespace TGServer.Server.Commands
{
    /// <summary>
    /// uid (9 bits); Tank.Update starts the dash if the booster allows.
    /// </summary>
    public class DashCommand : Command
    {
        public override void Run()
        {
            Tank tank = SenderTank(_inc.ReadUInt32(9));
            if (tank != null)
                tank.isDashBtn = true;
        }
    }
}
