/*
 * A point with integer X and Y coordinates.
 */
namespace TGServer.Library
{
    public class Position
    {
        public int XPosition { get; set; }
        public int YPosition { get; set; }
    }
}
