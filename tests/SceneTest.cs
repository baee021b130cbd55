using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Unity.MLAgents;
using UnityEngine;
using Xunit;

// The stand-in engine is one scene per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays a scene built as the example builds it, fast, with its files in a temporary data folder,
/// what it writes out kept in log, and a culture that writes a decimal comma, as many machines do.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected readonly string data = Directory.CreateTempSubdirectory("herding").FullName;
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected void Load(string scene)
    {
        var decimalComma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        decimalComma.NumberFormat.NumberDecimalSeparator = ",";
        decimalComma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = decimalComma;
        Scenes.Build(scene);
        Application.dataPath = data;
        Time.timeScale = 1e6f;
        foreach (GameObject o in Engine.Objects)
            if (o.GetComponent<GameManager_Simulation>() is GameManager_Simulation simulation) simulation.timeScale = 1e6f;
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Engine.End();
        Console.SetOut(console);
        Directory.Delete(data, true);
    }

    protected static T Get<T>(string name) where T : class => Scenes.Find(name).GetComponent<T>();

    protected static void PlaceAtRest(string name, float x, float z)
    {
        Rigidbody body = Get<Rigidbody>(name);
        body.position = new Vector3(x, body.position.y, z);
        body.velocity = Vector3.zero;
    }

    /// <summary>Adds an inactive child obstacle after the others.</summary>
    protected static void AddInactiveObstacle()
    {
        var hidden = new GameObject("InactiveObstacle");
        hidden.transform.SetParent(Scenes.Find("Obstacles").transform);
        hidden.SetActive(false);
    }

    /// <summary>The trial list of the simulation scene, a header and these rows.</summary>
    protected void WriteTrials(params string[] rows)
    {
        Directory.CreateDirectory(Path.Combine(data, "iniData"));
        File.WriteAllText(Path.Combine(data, "iniData", "trials.csv"), "header\n" + string.Join("\n", rows));
    }

    /// <summary>
    /// Plays step by step until the agent's first episode ends, for at most the given seconds, and
    /// returns what the end gave beyond the reward of one more step like the last.
    /// </summary>
    protected float PlayToEpisodeEnd(Agent agent, float seconds)
    {
        var rewards = new List<float>();
        double until = Engine.time + seconds;
        while (agent.CompletedEpisodes == 0 && Engine.time < until)
        {
            rewards.Add(agent.GetCumulativeReward());
            Engine.Play(0.02f);
        }
        float step = rewards[^1] - rewards[^2];
        return EndedReward(1) - (rewards[^1] + step);
    }

    /// <summary>The cumulative reward that the agent's episode ended with, as the stand-in writes it out.</summary>
    protected float EndedReward(int episode) =>
        float.Parse(Regex.Match(log.ToString(), $"episode {episode} ended, cumulative reward (\\S+)").Groups[1].Value);
}
