// Starts the game on the engine stand-in and plays one typed command a line (README.md lists them).
using System;
using System.Linq;
using UnityEngine;

Application.isEditor = args.Contains("--editor");
Host.Start();
Console.WriteLine(Host.Screen());
string line;
while (!Application.quitting && (line = Console.ReadLine()) != null)
{
    if (!Host.Command(line)) Console.WriteLine("no such command here: " + line);
    if (!Application.quitting) Console.WriteLine(Host.Screen());
}
