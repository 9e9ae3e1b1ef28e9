using System;
using UnityEngine;

// Loads the level, then plays it on the player's commands, one a line, until quit or the end of
// the input.
Level level = Level.Build();
Console.WriteLine(level.Layout());
Console.WriteLine("commands: walk X Z, look X Z, press E|LeftControl, click N, wait SECONDS, quit");
string command;
while ((command = Console.ReadLine()) != null)
{
    try
    {
        if (!level.Do(command))
        {
            break;
        }
    }
    catch (FormatException)
    {
        Console.WriteLine("commands: walk X Z, look X Z, press E|LeftControl, click N, wait SECONDS, quit");
        continue;
    }
    Console.WriteLine(level.Status());
    if (Engine.SceneLoaded != null)
    {
        Console.WriteLine($"The level is over: \"{Engine.SceneLoaded}\" is not part of this project.");
        break;
    }
}
