// The start: builds the game scene and plays it, one typed command per line (see README.md).
using System;

namespace Host
{
    public static class Program
    {
        public static void Main()
        {
            var session = new Session(Console.Out);
            session.Start();
            string line;
            while ((line = Console.ReadLine()) != null && session.Execute(line))
            {
            }
        }
    }
}
