using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the game as the example does, with saved progress of its own.</summary>
public abstract class Run : IDisposable
{
    protected Run()
    {
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
        Application.isEditor = false;
        Host.Start();
    }

    public void Dispose() => File.Delete(PlayerPrefs.path);

    protected static UIController2 ui => Host.ui;
    protected static PlayerController player => Host.player;
    protected static GameData data => Host.data;
    protected static SpawnObjects spawner => data.spawner.GetComponent<SpawnObjects>();
    protected static GameObject truck => spawner.largeObstacles[0];
    protected static int Lane() => Host.Lane(player.transform.position);

    protected static void Do(params string[] commands)
    {
        foreach (var command in commands) Assert.True(Host.Command(command), command);
    }

    /// <summary>A run with the spawner off, so only what a test puts on the road meets the car.</summary>
    protected static void Play()
    {
        data.spawner.SetActive(false);
        Do("play");
    }

    /// <summary>A copy of a prefab in a lane, metres ahead of the car, as the spawner makes one.</summary>
    protected static GameObject Put(GameObject prefab, int lane, float ahead = 10) =>
        UnityEngine.Object.Instantiate(prefab, spawner.lanePositions[lane].position - new Vector3(ahead, 0, 0), Quaternion.identity);

    /// <summary>Fixes a script's random draws to value, or the largest that its range allows.</summary>
    protected static void Draw(object script, int value) =>
        script.GetType().GetField("rand", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(script, new Fixed(value));

    class Fixed : System.Random
    {
        readonly int value;
        public Fixed(int value) => this.value = value;
        public override int Next(int maxValue) => Math.Max(0, Math.Min(value, maxValue - 1));
    }
}
