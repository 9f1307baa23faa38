/*
 * Rounds d at random: 2.3 becomes 3 with probability 0.3, else 2; integers come back unchanged.
 */
namespace Teldevex.Heureka.DomainLayer.StandVis
{
    using System;

    public class RandomRound
    {
        public static int getRandomRound(double d, Random rnd)
        {
            if (rnd == null) rnd = new Random();
            return (rnd.NextDouble() + Math.Floor(d) > d) ? (int)Math.Floor(d) : (int)Math.Ceiling(d);
        }

    }
}
