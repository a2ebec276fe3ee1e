// The host: builds the scene, runs the first frame, then reads commands from standard input and prints a status line after each.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        var scene = Scene.Build(args.Length > 0 ? int.Parse(args[0]) : 10);
        Console.WriteLine(scene.Status());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0) continue;
            var message = scene.Command(line);
            if (message != null) Console.WriteLine(message);
            Console.WriteLine(scene.Status());
        }
    }
}
