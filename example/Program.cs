using System;
using UnityEngine;

// Loads the level, then plays it on the player's commands, one a line, until quit or the end of
// the input.
Level level = Level.Build();
Console.WriteLine(level.Layout());
Console.WriteLine(Level.Usage);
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
    catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
    {
        Console.WriteLine(Level.Usage);
        continue;
    }
    Console.WriteLine(level.Status());
    if (Engine.SceneLoaded != null)
    {
        Console.WriteLine($"The level is over: \"{Engine.SceneLoaded}\" is not part of this project.");
        break;
    }
}
