using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does what a Unity scene and the Unity player do. It builds a scene, holds the keys,
/// buttons and axes given, plays the stand-in loop for some seconds of game time, and at the end
/// writes each object's name and position.
///
///     dotnet run --project example -- scene [seconds] [held inputs] [participant=ID]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        if (args.Length == 0 || !Scenes.Names.Contains(args[0]))
        {
            Console.WriteLine("usage: scene [seconds] [held keys, buttons, axes such as W, Fire1, \"Mouse X=0.5\"] [participant=ID]");
            Console.WriteLine("scenes: " + string.Join(", ", Scenes.Names));
            return 1;
        }
        string scene = args[0];
        var rest = args.Skip(1).ToList();
        float seconds = Scenes.DefaultSeconds(scene);
        if (rest.Count > 0 && float.TryParse(rest[0], out float asked))
        {
            seconds = asked;
            rest.RemoveAt(0);
        }
        string participant = rest.FirstOrDefault(a => a.StartsWith("participant="))?.Substring("participant=".Length) ?? "001";
        rest.RemoveAll(a => a.StartsWith("participant="));

        Scenes.Build(scene);
        foreach (string input in rest) Input.Hold(input);
        Engine.Begin();
        if (scene == "experiment") Scenes.ClickStart(participant);
        Engine.Play(seconds);
        Engine.End();

        Console.WriteLine($"--- {scene} after {seconds} s of game time ---");
        foreach (GameObject o in Engine.Objects)
            Console.WriteLine($"{o.name} {o.transform.position}{(o.activeInHierarchy ? "" : " (hidden)")}");
        return 0;
    }
}
