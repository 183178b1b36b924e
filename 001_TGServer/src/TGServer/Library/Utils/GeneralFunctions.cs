/*
 * Math helpers for the server. They give the Euclidean distance between two positions and draw
 * random values from one shared generator, which is seeded with the tick count.
 */
using System;
using Microsoft.Xna.Framework;


namespace TGServer.Library.Utils
{
    class GeneralFunctions
    {
        static Random rnd = new Random(Environment.TickCount);

        public static double Distance(Position mainObjectPosition, Position targetObjectPosition)
        {

            double pow_x = Math.Pow(mainObjectPosition.XPosition - targetObjectPosition.XPosition, 2);
            double pow_y = Math.Pow(mainObjectPosition.YPosition - targetObjectPosition.YPosition, 2);

            double powTotal = pow_x + pow_y;

            return Math.Sqrt(powTotal);
        }

        public static float GetRandomFloat()
        {
            return (float)rnd.NextDouble();
        }

        public static float GetRandomFloat(float min, float max)
        {
            // Maps a [0,1) draw onto [min,max). For example, min 2, max 5 and a draw of 0.5 give
            // 0.5*3+2 = 3.5.
            return (float)rnd.NextDouble() * (max - min) + min;
        }

        public static int GetRandomInt(int min, int max)
        {
            // max is exclusive, so GetRandomInt(0, 3) returns 0, 1 or 2.
            return rnd.Next(min, max);

        }

        public static int GetRandomInt(int max)
        {

            return rnd.Next(max);
        }

        public static FVector2 GetRandomCircle()
        {

            // A random angle in [0, 2π) gives a unit-length direction on the circle, not a point
            // inside it.
            double theta =Math.PI * 2 * (GetRandomFloat());

            return new FVector2((float)Math.Cos(theta), (float)Math.Sin(theta));
        }
    }
}
