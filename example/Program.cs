// The start: does Unity's part for the game's scripts. It builds the scenes, runs the frames from typed keys and shows what the game does.
// dotnet run --project example [-- SCENE [SEED]]   SCENE: Menu (the default), Play or Platformer.
using System;
using System.Collections.Generic;
using UnityEngine;

if (args.Length > 1) UnityEngine.Random.InitState(int.Parse(args[1]));
Scenes.Register();
Engine.Load(args.Length > 0 ? args[0] : "Menu");
Console.WriteLine(Scenes.Status());

// Each line: key names and an optional number of frames (1/60 s each) to hold them, e.g. "left 30", "space", "w d 10", "60".
string line;
while (!Application.quit && (line = Console.ReadLine()) != null)
{
    var keys = new List<KeyCode>();
    int frames = 1;
    string unknown = null;
    foreach (string word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        if (int.TryParse(word, out int number)) frames = number;
        else if (Enum.TryParse(word, true, out KeyCode key) || Enum.TryParse(word + "Arrow", true, out key)) keys.Add(key);
        else unknown ??= word;
    if (unknown != null)
    {
        Console.WriteLine($"not a key or a number: {unknown}");
        continue;
    }
    Input.ResetInputAxes();
    for (int i = 0; i < frames && !Application.quit; i++) Engine.Step(1f / 60f, keys.ToArray());
    Console.WriteLine(Scenes.Status());
}
