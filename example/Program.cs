// The host program: registers the scenes, opens "Start" and reads commands from standard input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Scenes.Register();
        var shell = new Shell();
        Console.Write(Shell.Help + shell.Start());
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            Console.Write(shell.Run(line));
        }
    }
}
