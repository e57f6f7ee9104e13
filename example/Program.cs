using System;

/// <summary>
/// Plays the game from standard input, one command a line, until the input ends.
/// </summary>
public static class Program
{
    public static void Main()
    {
        var scene = DriftScene.Build();
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.Write(scene.Command(line));
    }
}
