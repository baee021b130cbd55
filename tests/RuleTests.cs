/*
 * Tests that load a scene through SceneTest, drive it with Engine and check its rules and error
 * paths. Each test calls Load first, which resets the culture, points the scene at the temporary
 * data folder and captures console output in log. Scene edits and trial files go in after Load and
 * before Engine.Begin or Play, so the scene sees them when it starts.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The rules and error paths that the scenes rest on.</summary>
public class RuleTests : SceneTest
{
    /// <summary>
    /// A valid trial row of 18 fields. It uses decimal points while Load sets a decimal-comma
    /// culture, so reading it back also checks that the reader does not depend on the culture.
    /// </summary>
    const string Row = "1,1,-20,0,-10,8,0,6.5,1,45,1,1,198,1.25,0.05,0.8,0.3,0.2";

    [Fact]
    public void IniDataReaderKeepsNothingWithoutAFileOrWithABadRowAndSkipsATrailingNewline()
    {
        // No trials file is written here, so the reader finds nothing and keeps null.
        Load("simulation");
        Engine.Begin();
        Assert.Null(Get<iniDataReader>("GameManager").ini_Data);

        Load("simulation");
        // The middle row has 17 fields, one short of Row. The whole read is dropped rather than
        // kept in part, which is why ini_Data is null even though two rows are valid.
        WriteTrials(Row, "2,1,15,-15,-12,6,1.57,6.5,1,45,1,1,198,1.25,0.05,0.8,0.3", Row);
        Engine.Begin();
        Assert.Null(Get<iniDataReader>("GameManager").ini_Data);
        Assert.Contains("row that could not be parsed", log.ToString());

        Load("simulation");
        // The empty last row makes the file end in "\n", and Count 2 shows that this empty line is
        // not read as a row.
        WriteTrials(Row, Row, "");
        Engine.Begin();
        Assert.Equal(2, Get<iniDataReader>("GameManager").ini_Data.Count);
    }

    [Fact]
    public void DataRecorderWritesOneFileASessionAndReleasesIt()
    {
        Load("simulation");
        var recorder = Get<DataRecorder>("GameManager");
        string first = Path.Combine(data, "first.csv");
        recorder.InitializeDataRecording("first", data + "/", "a,b");
        recorder.SaveData("1,2");
        // A second start while the first session is still open is ignored, so "3,4" still lands in
        // first.csv and second.csv is never made.
        recorder.InitializeDataRecording("second", data + "/", "c,d");
        recorder.SaveData("3,4");
        Assert.Equal(new[] { "a,b", "1,2", "3,4" }, File.ReadAllLines(first));
        Assert.False(File.Exists(Path.Combine(data, "second.csv")));

        recorder.StopDataRecording();
        recorder.SaveData("5,6");
        Assert.Equal(3, File.ReadAllLines(first).Length);
        // Opening with FileShare.None only succeeds if StopDataRecording closed the recorder's
        // handle.
        using (new FileStream(first, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
    }

    [Fact]
    public void TargetFleesOnlyWithinRepulsionDistancePushesOffWallsAndIsContainedOnlyAtRest()
    {
        Load("experiment");
        Engine.Begin();
        Scenes.ClickStart("1");
        Engine.Play(2.1f);
        var target = Get<Rigidbody>("Target");
        var controller = Get<TargetMovement_Controller>("Target");
        Transform herder = Get<Transform>("Herder");

        PlaceAtRest("Target", -20, 10);
        // The herder is 10.5 units from the target, and the target stays still. At 5 units it
        // flees straight along -x. This puts the repulsion distance somewhere between 5 and 10.5.
        herder.position = new Vector3(-9.5f, 1, 10);
        Engine.Play(0.5f);
        Assert.True(target.velocity == Vector3.zero);
        herder.position = new Vector3(-15f, 1, 10);
        Engine.Play(0.5f);
        Assert.True(target.velocity.x < -0.1f && Math.Abs(target.velocity.z) < 1e-4f);
        Vector3 head = Get<Transform>("TargetHead").position - target.position;
        Assert.True(head == new Vector3(0, 0.01f, 0));
        Assert.True(Get<Transform>("TargetHead").forward.x < 0);

        herder.position = new Vector3(100, 1, 100);
        // With the herder far off, a target resting at x 35.2 must still move toward negative x,
        // so the push comes from the wall.
        PlaceAtRest("Target", 35.2f, 0);
        Engine.Play(0.2f);
        Assert.True(target.velocity.x < 0);

        PlaceAtRest("Target", 0, 0);
        // A moving target at the origin counts as inside the area but not contained. Only after
        // 1.8 s, once it has come to rest, is it contained and made inactive.
        target.velocity = new Vector3(2, 0, 0);
        Engine.Play(0.1f);
        Assert.True(controller.inContainmentArea);
        Assert.False(controller.targetContained);
        Engine.Play(1.8f);
        Assert.True(controller.targetContained);
        Assert.False(controller.active);
    }

    [Fact]
    public void TargetSelectorChasesTheFarthestUncontainedAnimalAndDropsItInside()
    {
        Load("simulation");
        WriteTrials(Row);
        var second = new GameObject("Target2");
        second.transform.SetParent(Scenes.Find("Herd").transform);
        second.transform.position = new Vector3(3, 0.5f, -20);
        second.AddComponent<Rigidbody>();
        second.AddComponent<SphereCollider>();
        second.AddComponent<TargetMovement_Controller>();
        Engine.Play(0.02f);
        var dmp = Get<Herder_DMPController>("Herder");
        Assert.Same(second.transform, dmp.currentTargetObject);

        // Once Target2 rests inside, the herder drops it within 0.04 s without throwing, and on
        // the next step it takes up the remaining animal.
        PlaceAtRest("Target2", 0, 0);
        Engine.Play(0.04f);
        Assert.Null(dmp.currentTargetObject);
        Assert.DoesNotContain("Exception in Herder_DMPController", log.ToString());
        Engine.Play(0.02f);
        Assert.Same(Get<Transform>("Target"), dmp.currentTargetObject);
    }

    [Fact]
    public void DmpHerderTurnsTowardItsGoalAroundTheLastObstacleAndItsCameraFollows()
    {
        Load("simulation");
        // The herder starts facing 140 to 150 degrees away from the target and must turn to within
        // 60 degrees in 0.5 s.
        WriteTrials("1,1,-20,0,-10,-15,1.5708,6.5,1,45,1,1,198,1.25,0.05,0.8,0.3,0.2");
        Engine.Begin();
        Transform herder = Get<Transform>("Herder"), target = Get<Transform>("Target");
        Assert.InRange(Vector3.Angle(herder.forward, target.position - herder.position), 140, 150);
        Engine.Play(0.5f);
        Assert.InRange(Vector3.Angle(herder.forward, target.position - herder.position), 0, 60);
        Assert.NotEqual(0f, Get<Transform>("HerderCamera").localRotation.y);

        // The last active obstacle stands just off the way to the goal, and an inactive one
        // follows it.
        Load("simulation");
        WriteTrials("1,1,-20,0,10,0,0,6.5,1,45,1,1,198,1.25,0.05,0.8,0.3,0.2");
        Transform obstacle = Scenes.Find("Obstacle2").transform;
        // The obstacle sits 0.3 units off the straight path. The inactive obstacle added after it
        // checks that the last active one still counts.
        obstacle.position = new Vector3(-16, 1, 0.3f);
        AddInactiveObstacle();
        Engine.Begin();
        float nearest = float.MaxValue;
        // 60 steps of 0.1 s give 6 s. In that time the herder must keep more than 0.7 units away
        // and end past the obstacle.
        for (int i = 0; i < 60; i++)
        {
            Engine.Play(0.1f);
            nearest = Math.Min(nearest, Vector3.Distance(Get<Transform>("Herder").position, obstacle.position));
        }
        Assert.True(nearest > 0.7f);
        Assert.True(Get<Transform>("Herder").position.x > obstacle.position.x + 1);
    }

    [Fact]
    public void RemoteClientWithoutADriverStaysUnconnectedAndIdle()
    {
        Load("remote");
        Engine.Play(0.1f);
        Assert.Contains("Could not connect!!!", log.ToString());
        Assert.False(Get<TCPConnection>("GameManager").socketReady);
        Assert.False(Get<Herder_DMPController>("Herder").active);
        Assert.False(File.Exists(Path.Combine(data, "SimData", "simData.csv")));
    }

    [Fact]
    public void AiWinNeedsThreeAnimalsAtRestInsideAndGivesPlusOneOnce()
    {
        Load("ai");
        Engine.Begin();
        // Animals 0 to 2 rest at x -2, 0 and 2, and Animal3 rests outside at (20, 10).
        for (int i = 0; i < 3; i++) PlaceAtRest("Animal" + i, 2 * i - 2, 0);
        PlaceAtRest("Animal3", 20, 10);
        var agent = Get<TargetSelectorAI>("Herder");
        Assert.InRange(PlayToEpisodeEnd(agent, 1), 0.99f, 1.01f);
        // One more second must not end a second episode.
        Engine.Play(1f);
        Assert.Equal(1, agent.CompletedEpisodes);
    }

    [Fact]
    public void RlAgentMovesByItsActionsFromTheHeuristicKeys()
    {
        Load("rl");
        Engine.Play(0.02f);
        Transform herder = Get<Transform>("Herder");
        Vector3 start = herder.position;
        Input.Hold("W");
        Input.Hold("D");
        Engine.Play(0.02f);
        // W and D together move forward plus right by 0.1 per 0.02 s step. S and A on the next
        // step undo this exactly.
        Assert.True(herder.position == start + (herder.forward + herder.right) * 0.1f);
        Input.Release("W");
        Input.Release("D");
        Input.Hold("S");
        Input.Hold("A");
        Engine.Play(0.02f);
        Assert.True(herder.position == start);
    }
}
