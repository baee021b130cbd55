/*
 * Drives each of the project's scenes through the stub engine and checks what they produce. Each
 * test loads a scene by name, usually runs its start-up with Engine.Begin, and then moves objects,
 * presses keys or sends a TCP message. It then advances play with Engine.Play and checks component
 * fields, the CSV files written under data, the log text or a reply on a loopback socket. Fields
 * set between Load and Engine.Begin, as in the inspector test, are the values the scene starts
 * from. ContainTheSimulationTarget and Walk are steps that several tests here share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>One test for each part of the project, each from its scene as the example builds and starts it.</summary>
public class ExampleSceneTests : SceneTest
{
    /// <summary>
    /// These eleven values close the remote message below, and the trial rows in the simulation
    /// test end with the same eleven. There the third value is the kg the test checks (11, then
    /// 22), and the first is the 6.5 expected as offSet.
    /// </summary>
    const string Gains = "6.5,1,45,1,1,198,1.25,0.05,0.8,0.3,0.2";

    [Fact]
    public void ExperimentRunsPracticeThenMainTrialsFromTheStartClick()
    {
        Load("experiment");
        Engine.Begin();
        Scenes.ClickStart("42");
        // The start click passes 42, which comes back as Part42 in every file name. The 2.1 s of
        // play lets the first trial begin before its file is looked for.
        Engine.Play(2.1f);
        string csv = Path.Combine(data, "OutData", "CSV");
        var identifiers = new List<int>();
        for (int trial = 1; trial <= 25; trial++)
        {
            // Assert.Single fails if a trial wrote no file or more than one. {trial:00} pads the
            // order number to two digits, 01 to 25.
            string file = Assert.Single(Directory.GetFiles(csv, $"FWHerding_Part42_trialOrderNumber{trial:00}_*"));
            string[] rows = File.ReadAllLines(file);
            Assert.StartsWith("P1xpos,", rows[0]);
            // If the header and the last row have the same number of columns, the last row was
            // written whole.
            Assert.Equal(rows[0].Split(',').Length, rows[^1].Split(',').Length);
            identifiers.Add(int.Parse(Regex.Match(file, @"trialIdentifier(\d\d)").Groups[1].Value));
            Assert.True(Get<TargetMovement_Controller>("Target").active);
            Assert.False(Scenes.Find("GameOverPanel").activeSelf);

            // Sending the herder far off and resting the target at the origin must end the trial
            // within 0.1 s. The end shows as the target's controller going inactive. The next 2.1
            // s then lead into the following trial.
            Get<Transform>("Herder").position = new Vector3(100, 1, 100);
            PlaceAtRest("Target", 0, 0);
            Engine.Play(0.1f);
            Assert.False(Get<TargetMovement_Controller>("Target").active);
            Engine.Play(2.1f);
        }
        // Sorting each group makes the check independent of trial order. The five practice
        // identifiers must be exactly 1 to 5, and the twenty main ones exactly 6 to 25.
        Assert.Equal(Enumerable.Range(1, 5), identifiers.Take(5).OrderBy(i => i));
        Assert.Equal(Enumerable.Range(6, 20), identifiers.Skip(5).OrderBy(i => i));
        Assert.True(Scenes.Find("GameOverPanel").activeSelf);
    }

    [Fact]
    public void TrialListSimulationSetsEachRowAndStartsTheNextOnContainment()
    {
        Load("simulation");
        // The asserts below tie the fields to the scene. The first is trial_identifier, -20,0 is
        // the herder's start, and 6.5 and the third of the last eleven values (11, then 22) are
        // offSet and kg.
        WriteTrials("1,1,-20,0,10,10,0,6.5,1,11,1,1,198,1.25,0.05,0.8,0.3,0.2", "2,1,15,-15,-12,6,1.57,6.5,1,22,1,1,198,1.25,0.05,0.8,0.3,0.2");
        Engine.Begin();
        var dmp = Get<Herder_DMPController>("Herder");
        Assert.Equal(11f, dmp.kg);
        Assert.Equal(6.5f, dmp.offSet);
        Assert.True(Get<Transform>("Herder").position == new Vector3(-20, 1, 0));
        Engine.Play(1f);
        string first = Assert.Single(Directory.GetFiles(Path.Combine(data, "OutData", "CSV")));
        string[] firstRows = File.ReadAllLines(first);
        Assert.Equal(firstRows[0].Split(',').Length, firstRows[^1].Split(',').Length);

        ContainTheSimulationTarget();
        Assert.Equal(22f, dmp.kg);
        Assert.Equal(2, Get<GameManager_Simulation>("GameManager").trial_identifier);
        // The first file's row count is kept so the next second of play can show that nothing more
        // is added to it once trial 2 has begun.
        int rows = File.ReadAllLines(first).Length;
        Engine.Play(1f);
        Assert.Equal(rows, File.ReadAllLines(first).Length);
        Assert.Equal(2, Directory.GetFiles(Path.Combine(data, "OutData", "CSV")).Length);

        // After the last row the herder stops and no trial starts.
        ContainTheSimulationTarget();
        Assert.False(dmp.active);
        // An out-of-range error in the log would mean the manager ran past its two rows.
        Assert.DoesNotContain("OutOfRange", log.ToString());
        Assert.Equal(2, Directory.GetFiles(Path.Combine(data, "OutData", "CSV")).Length);
    }

    [Fact]
    public void InspectorSimulationStartsAtTheInspectorValues()
    {
        Load("simulation-inspector");
        var manager = Get<GameManager_Simulation>("GameManager");
        (manager.P1xpos_0, manager.P1zpos_0, manager.Targetxpos_0, manager.Targetzpos_0, manager.Heading_0) = (5, -7, 12, 3, Mathf.PI / 2);
        Engine.Begin();
        Assert.True(Get<Transform>("Herder").position == new Vector3(5, 1, -7));
        Assert.True(Get<Transform>("Herder").forward == Vector3.forward);
        Assert.True(Get<Transform>("Target").position == new Vector3(12, 0.5f, 3));

        // A second trial that starts within the same second gets a file of its own.
        Thread.Sleep(10);
        ContainTheSimulationTarget();
        Assert.Equal(2, Directory.GetFiles(Path.Combine(data, "OutData", "CSV")).Length);
    }

    /// <summary>Moves the herder away and rests the target inside the area, so the trial ends.</summary>
    static void ContainTheSimulationTarget()
    {
        Get<Transform>("Herder").position = new Vector3(30, 1, -20);
        PlaceAtRest("Target", 0, 0);
        Engine.Play(0.1f);
    }

    [Fact]
    public void RemoteRunAnswersDoneOnContainmentAndLeavesSimData()
    {
        // The listener opens on the port TCPConnection uses before the scene starts, so the
        // connection the scene makes is queued. AcceptTcpClient then takes it after Begin.
        var listener = new TcpListener(IPAddress.Loopback, new TCPConnection().conPort);
        listener.Start();
        try
        {
            Load("remote");
            Engine.Begin();
            using TcpClient driver = listener.AcceptTcpClient();
            NetworkStream stream = driver.GetStream();
            // The message gives an identifier of 7, the herder's 30,-20, the target's -10,-8 and a
            // heading of 0, then the gains. It ends with a newline.
            stream.Write(Encoding.UTF8.GetBytes("7,30,-20,-10,-8,0," + Gains + "\n"));
            // The 200 ms of real time let the line arrive before the next 0.1 s of play takes it
            // in.
            Thread.Sleep(200);
            Engine.Play(0.1f);
            Assert.True(Get<Transform>("Target").position == new Vector3(-10, 0.5f, -8));
            Assert.Equal(6.5f, Get<Herder_DMPController>("Herder").offSet);
            // Nothing may be sent back before the trial ends.
            Assert.False(stream.DataAvailable);

            PlaceAtRest("Target", 0, 0);
            Engine.Play(0.1f);
            var answer = new byte[16];
            stream.ReadTimeout = 5000;
            // A single read, waiting at most 5 s, must return exactly the four bytes of "done".
            Assert.Equal("done", Encoding.UTF8.GetString(answer, 0, stream.Read(answer)));
            string[] rows = File.ReadAllLines(Path.Combine(data, "SimData", "simData.csv"));
            Assert.StartsWith("P1xpos,", rows[0]);
            // The first data row's herder x must lie within 0.1 of the 30 that was sent.
            Assert.InRange(float.Parse(rows[1].Split(',')[0], CultureInfo.InvariantCulture), 29.9f, 30.1f);
            // The last row's next-to-last column must read True. Taking the expected end from that
            // row's own last field leaves the last value unchecked.
            Assert.EndsWith(",True," + rows[^1].Split(',')[^1], rows[^1]);
        }
        finally
        {
            // Stopping the listener in finally frees the port even when an assert fails.
            listener.Stop();
        }
    }

    [Fact]
    public void AiHerderBringsAChasedAnimalInAndTheTimeoutGivesMinusOneOnce()
    {
        Load("ai");
        Engine.Begin();
        var layout = new[] { (12f, -12f), (-20f, 10f), (18f, 12f), (-16f, -10f) };
        for (int i = 0; i < 4; i++) PlaceAtRest("Animal" + i, layout[i].Item1, layout[i].Item2);
        Engine.Play(60f);
        Assert.True(Get<TargetMovement_Controller>("Animal0").inContainmentArea);

        var agent = Get<TargetSelectorAI>("Herder");
        Engine.Play(60f);
        // The timed-out episode must end with a reward of -1, within 0.01.
        Assert.InRange(PlayToEpisodeEnd(agent, 5), -1.01f, -0.99f);
        Engine.Play(1f);
        // A further second of play must not count another episode, so the timeout is scored once.
        Assert.Equal(1, agent.CompletedEpisodes);
    }

    [Fact]
    public void RlContainedAnimalGivesPlusOneAndANewEpisodeOutsideTheArea()
    {
        Load("rl");
        Engine.Play(0.02f);
        var agent = Get<Herder_RLAgent>("Herder");
        PlaceAtRest("Animal0", 0, 0);
        Engine.Play(0.06f);
        Assert.Equal(1, agent.CompletedEpisodes);
        Assert.InRange(EndedReward(1), 0.99f, 1.01f);
        for (int i = 0; i < 3; i++)
        {
            Vector3 p = Get<Transform>("Animal" + i).position;
            // Every one of animals 0 to 2 must lie beyond 4 on x or z, outside the 8 by 8 square
            // about the origin where Animal0 was contained.
            Assert.True(Math.Abs(p.x) > 4 || Math.Abs(p.z) > 4);
            Assert.False(Get<TargetMovement_ControllerRL>("Animal" + i).inContainmentArea);
            Assert.True(Get<TargetMovement_ControllerRL>("Animal" + i).active);
        }
        Assert.DoesNotContain("Exception", log.ToString());
    }

    [Fact]
    public void LevelOneWaitsForBothPlayersAndEndsAfterThreeWins()
    {
        string folder = Directory.GetCurrentDirectory();
        // The LevelOne CSV is looked for under data, so the working directory moves there. The
        // finally block restores it.
        Directory.SetCurrentDirectory(data);
        try
        {
            Load("levelone");
            Engine.Begin();
            var herd = Get<Herd_Functions>("Director");
            Get<PlayerController>("Dog1").newtrial = true;
            // With newtrial set but no Space press, 3 s of play must show no animals.
            Engine.Play(3f);
            Assert.Equal(0, herd.NumberOfActiveAnimals());

            for (int win = 1; win <= 3; win++)
            {
                // Space is held for one 0.02 s step, and 1.1 s later all four animals must be out.
                Input.Hold("Space");
                Engine.Play(0.02f);
                Input.Release("Space");
                Engine.Play(1.1f);
                Assert.Equal(4, herd.NumberOfActiveAnimals());
                // The animals go to x -1.5, -0.5, 0.5 and 1.5 at z 15. That is the line at which
                // the herd test finds them inside TargetGoal, and 22 s later none may remain
                // active.
                for (int i = 0; i < 4; i++) herd.MoveAnimalToLocation(i, new Vector3(i - 1.5f, 0, 15));
                Engine.Play(22f);
                Assert.Equal(0, herd.NumberOfActiveAnimals());
                // newtrial must read false after the first and second wins and true after the
                // third. The log must then show the load of the menu scene.
                Assert.Equal(win == 3, Get<PlayerController>("Dog1").newtrial);
            }
            Assert.Contains("LoadSceneAsync: MenuScreen_Defense_2Player", log.ToString());

            string[] rows = File.ReadAllLines(Directory.GetFiles(data, "LevelOne_Trial1_*.csv").Single());
            var header = rows[0].Split(',');
            var row = rows[^1].Split(',');
            Assert.Equal(header.Length, row.Length);
            // The last row's dog1_xpos column must hold -5, and its dog2_touch column True.
            Assert.Equal(-5f, float.Parse(row[Array.IndexOf(header, "dog1_xpos")]));
            Assert.Equal("True", row[Array.IndexOf(header, "dog2_touch")]);
        }
        finally
        {
            Directory.SetCurrentDirectory(folder);
        }
    }

    [Fact]
    public void WarrenWalkerReachesItsGoalAroundTheLastObstacle()
    {
        Load("warren");
        Assert.InRange(Walk().goal, 0, 0.5f);

        // Only the last active obstacle stands on the straight way, and an inactive one follows it.
        Load("warren");
        // Obstacles 1 and 2 go far off both sides, and Obstacle3 stands at (1, 1, -1) for the
        // second walk.
        Scenes.Find("Obstacle1").transform.position = new Vector3(100, 1, 100);
        Scenes.Find("Obstacle2").transform.position = new Vector3(100, 1, -100);
        Scenes.Find("Obstacle3").transform.position = new Vector3(1, 1, -1);
        AddInactiveObstacle();
        var (goal, obstacle) = Walk();
        Assert.InRange(goal, 0, 0.5f);
        Assert.True(obstacle > 0.5f);
    }

    /// <summary>The walker's nearest approach to its goal and to Obstacle3 in 40 s.</summary>
    static (float goal, float obstacle) Walk()
    {
        float goal = float.MaxValue, obstacle = float.MaxValue;
        // Eighty steps of 0.5 s make the 40 s. Distances are taken only between steps, so a closer
        // pass inside a step is not seen.
        for (int i = 0; i < 80; i++)
        {
            Engine.Play(0.5f);
            goal = Math.Min(goal, Vector3.Distance(Get<Transform>("Walker").position, Get<Transform>("Goal").position));
            obstacle = Math.Min(obstacle, Vector3.Distance(Get<Transform>("Walker").position, Get<Transform>("Obstacle3").position));
        }
        return (goal, obstacle);
    }

    [Fact]
    public void ArenaScattersTheHerdWithinTheManagersRanges()
    {
        Load("arena");
        Engine.Begin();
        for (int i = 0; i < 5; i++)
        {
            Vector3 p = Get<Transform>("Animal" + i).position;
            // A rounded x must equal itself, so every animal's x is a whole number.
            Assert.Equal(Math.Round(p.x), p.x);
            Assert.InRange(p.x, -25, 24);
            Assert.InRange(p.z, -15, 14);
            // The default positions step 4 apart along z 10: Animal0 at x -8 through Animal4 at x
            // 8.
            Assert.True(Get<TargetObject>("Animal" + i).defaultPosition == new Vector3(4 * i - 8, 0.5f, 10));
        }
        Assert.True(Get<Camera>("HerderCamera").enabled);
        Assert.False(Get<Camera>("BirdsEyeCamera").enabled);
    }

    [Fact]
    public void HerdFunctionsCountShowHideAndFindTheHerdInTheGoal()
    {
        Load("levelone");
        Engine.Begin();
        var herd = Get<Herd_Functions>("Director");
        GameObject goal = Scenes.Find("TargetGoal");
        Assert.Equal(4, herd.NumberOfAnimals());
        Assert.Equal(0, herd.NumberOfActiveAnimals());

        herd.DisplayAllAnimals(true);
        for (int i = 0; i < 4; i++) herd.MoveAnimalToLocation(i, new Vector3(i, 0, 15));
        // The herd's x values are 0, 1, 2 and 3, so the centre of mass is at 6 / 4 = 1.5, checked
        // to four decimal places.
        Assert.Equal(1.5f, herd.GetHerdCOM().x, 4);
        Assert.True(herd.HerdCollected_InTarget(goal));

        herd.DisplayAnimal(3, false);
        // Hiding Animal3 lifts it to y 100 and drops it from the active count. The centre of mass
        // then uses only x 0, 1 and 2: 3 / 3 = 1.
        Assert.Equal(100f, Get<Transform>("Animal3").position.y);
        Assert.Equal(3, herd.NumberOfActiveAnimals());
        Assert.Equal(1f, herd.GetHerdCOM().x, 4);
        Assert.True(herd.HerdCollected_InTarget(goal));

        herd.MoveAnimalToLocation(0, new Vector3(-20, 0, 0));
        // With Animal0 moved to (-20, 0, 0), the herd no longer counts as collected in the goal.
        Assert.False(herd.HerdCollected_InTarget(goal));
        herd.DisplayAnimal(3, true);
        // Showing Animal3 again brings it back to y 0.5.
        Assert.Equal(0.5f, Get<Transform>("Animal3").position.y);
    }
}
