using System;
using StandIn;

/// <summary>Starts the game on the map and hands standard input to the player.</summary>
public static class Program
{
    public static void Main()
    {
        Host.Start();
        new Player().Run(Console.In, Console.Out);
    }
}
