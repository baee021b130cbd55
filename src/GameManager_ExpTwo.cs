using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TMPro;
using UnityEngine;

public class GameManager_ExpTwo : MonoBehaviour
{
    /// <summary>
    /// Row i holds the start state for trial identifier i + 1; the headings array uses only its
    /// first two columns.
    /// </summary>
    float[,] init_conds_herder = new float[25, 3];
    float[,] init_conds_target = new float[25, 3];
    float[,] init_conds_heading = new float[25, 3];

    /// <summary>
    /// Identifiers 1 to 5 are the practice trials and 6 to 25 the main trials; together they cover
    /// all 25 rows once.
    /// </summary>
    int[] test_deck = { 1, 2, 3, 4, 5 };
    int[] run_deck = { 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25 };


    public Transform herderAgent;
    public Rigidbody targetObject;
    public Transform containmentArea;
    bool gameOn;
    int trialNumber;
    bool saveData;

    Vector3 filler;
    Vector2 randomHeadingVector;

    int[] shuffled_test_deck;
    int[] shuffled_run_deck;

    int trial_idx;

    public GameObject resetPanel;
    public GameObject gameOverPanel;
    public GameObject InstructionsPanel;
    public GameObject participantidfield;

    public bool recordDataOn;
    string fileHeader;
    string csvDataFilePath;

    public string participantID = "999";
    public string fileNameIDString = "FWHerding";

    // Start is called before the first frame update
    void Start()
    {

        // Initialize the random number generator to a fixed value and generate the initial conditions to be shuffled in 
        // ResetGame()
        UnityEngine.Random.seed = 42;
        // With the fixed seed, these 25 start states come out the same in every session; only the
        // trial order changes.
        for (int i = 0; i < 25; i++)
        {
            // Int overloads: herder x is a whole number in [-35, 34] and z in [-25, 24].
            init_conds_herder[i, 0] = UnityEngine.Random.Range(-35, 35);
            init_conds_herder[i, 1] = 1;
            init_conds_herder[i, 2] = UnityEngine.Random.Range(-25, 25);

            // posOutsideContainment reads targetObject.position.y, but that y is replaced by 0.2
            // on the next lines.
            filler = posOutsideContainment();
            init_conds_target[i, 0] = filler.x;
            init_conds_target[i, 1] = 0.2f;
            init_conds_target[i, 2] = filler.z;

            // Normalizing makes the heading a unit vector (x, z) in the ground plane.
            randomHeadingVector = UnityEngine.Random.insideUnitCircle.normalized;
            init_conds_heading[i, 0] = randomHeadingVector[0];
            init_conds_heading[i, 1] = randomHeadingVector[1];
        }

        //Reinitlialize the random number generator with the ticks (time) on the local cpu
        UnityEngine.Random.seed = System.Environment.TickCount;

        // Shuffling after reseeding from the tick count gives each session a different order of
        // the fixed conditions.
        shuffled_test_deck = Shuffle(test_deck);
        shuffled_run_deck = Shuffle(run_deck);

        // Set the display to open on the second display should there be more than one display
        if (Display.displays.Length > 1)
        {
            Display.displays[1].Activate();
        }


        targetObject.GetComponent<TargetMovement_Controller>().active = false;
        saveData = false;
        gameOn = false;
        trialNumber = 0;

        //Folder will be in Application.dataPath/OutData/CSV
        csvDataFilePath = Application.dataPath + "/OutData/CSV";

        // If the OutData folder or CSV folder doesnt exist, the file will not save, so create the folders if necessary
        if (!Directory.Exists(csvDataFilePath))
        {
            Directory.CreateDirectory(csvDataFilePath);
        }
    }

    //Game logic occurs during fixed update for physics reasons!
    private void FixedUpdate()
    {
        if (recordDataOn)
            GetComponent<DataRecorder>().SaveData(GetDataString());
    }

    /// <summary>
    /// Triggered from the start button on the UI
    /// </summary>
    public void OnStartButtonClicked()
    {
        trialNumber = 0;

        // The field text goes into the file name as typed; an empty field leaves "_Part" with
        // nothing after it.
        participantID = participantidfield.GetComponent<TMP_InputField>().text;

        //Setup the file header prior to game start
        SetFileHeader();

        StartTrial();
    }

    public void StartTrial()
    {

        StartCoroutine(OnStartTrial());
    }

    IEnumerator OnStartTrial()
    {
        //Turn on the panel that lets the participant know the game is resetting
        resetPanel.SetActive(true);

        // The reset panel stays up for 2 seconds before the next start state is applied.
        yield return new WaitForSeconds(2);

        // trialNumber is 1-based from here, which ResetGame relies on for deck indexing.
        trialNumber += 1;

        ResetGame();

        InstructionsPanel.SetActive(true);
    }

    IEnumerator RunGameOverSequence()
    {
        // No code in this class starts this coroutine.
        gameOn = false;

        yield return new WaitForSeconds(0.5f);

        StopTrial();
    }

    public void StopTrial()
    {
        gameOn = false;
        InstructionsPanel.SetActive(false);
        //Turn off saving on each stop trial
        if (recordDataOn)
            GetComponent<DataRecorder>().StopDataRecording();

        //Turn off the players ability to move
        herderAgent.GetComponent<Herder_PlayerController>().active = false;

        //Turn off the targets ability to move
        targetObject.GetComponent<TargetMovement_Controller>().active = false;

        //If trials exceed some amount, end the game
        if (trialNumber >= 25)
        {
            gameOverPanel.SetActive(true);
            return;
        }

        StartTrial();
    }

    public void ResetGame()
    {
        Debug.Log(trialNumber);

        // Grab the trial index from the shuffled test or run deck
        if (trialNumber <= 5)
        {
            trial_idx = shuffled_test_deck[trialNumber - 1] - 1;
        }
        else
        {
            trial_idx = shuffled_run_deck[(trialNumber - 1) - 5] - 1;
        }

        //Initialize agent position and heading
        herderAgent.position = new Vector3(init_conds_herder[trial_idx, 0], init_conds_herder[trial_idx, 1],
                                            init_conds_herder[trial_idx, 2]);
        // Setting Rigidbody.position moves the body directly without carrying over the velocity
        // from the last trial.
        targetObject.position = new Vector3(init_conds_target[trial_idx, 0], init_conds_target[trial_idx, 1],
                                            init_conds_target[trial_idx, 2]);
        // A zero y keeps the herder level; the heading was stored as (x, z).
        herderAgent.forward = new Vector3(init_conds_heading[trial_idx, 0], 0, init_conds_heading[trial_idx, 1]);

        //Turn on the target which will turn on the target movement which has been turned off at the end of the last trial
        //Turn on the herder which turns on all of the individual participants capabilities of moving the herder, it should
        //have been turned off at the last GameOverSequence
        targetObject.gameObject.GetComponent<TargetMovement_Controller>().active = true;
        herderAgent.GetComponent<Herder_PlayerController>().active = true;

        resetPanel.SetActive(false);

        //Setup the file name ##### Name of File is important!!!! Do not change
        string fileName = "";
        int trialIdentifier = trial_idx + 1;
        // Date and time parts are not zero-padded, so 1 Nov and 11 Jan both give 2024111, and
        // 1:23:4 and 12:3:4 both give 1234; fileHeader must be set by OnStartButtonClicked first
        // or the header line is empty.
        fileName = fileNameIDString + "_Part" + participantID + "_trialOrderNumber" + trialNumber.ToString("00") + "_trialIdentifier" +
                       trialIdentifier.ToString("00") + "_" + 
                       System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString() + "_" +
                        System.DateTime.Now.Hour.ToString() + System.DateTime.Now.Minute.ToString() + System.DateTime.Now.Second.ToString();


        //Reinitizalize the recorder and record the header, make sure the header was set when the trial was reinitialized
        if (recordDataOn)
            GetComponent<DataRecorder>().InitializeDataRecording(fileName, csvDataFilePath + "/", fileHeader);

        gameOn = true;
    }

    /// <summary>
    /// Generate a random position inside the playable area that is outside of the containment area
    /// </summary>
    /// <returns></returns>
    public Vector3 posOutsideContainment()
    {

        // The int overloads give whole coordinates, x in [-25, 24] and z in [-20, 19]; a point is
        // rejected only when both |x| and |z| are under 3.5, so with whole values the area left
        // out is x and z each in -3..3.
        Vector3 position = new Vector3(Random.Range(-25, 25), targetObject.position.y, Random.Range(-20, 20));

        while (Mathf.Abs(position.x) < 3.5 && Mathf.Abs(position.z) < 3.5f)
        {
            position = new Vector3(Random.Range(-25, 25), targetObject.position.y, Random.Range(-20, 20));
        }

        return position;
    }

    /// <summary>
    /// Shuffle the deck in place by swapping each card with a randomly chosen one
    /// </summary>
    /// <param name="deck"></param>
    /// <returns></returns>
    int[] Shuffle(int[] deck)
    {

        // Each position is swapped with one from itself to the end of the deck (Fisher-Yates), so
        // every order is equally likely.
        for (int i = 0; i < deck.Length; i++)
        {
            int temp = deck[i];
            int randomIndex = UnityEngine.Random.Range(i, deck.Length);
            deck[i] = deck[randomIndex];
            deck[randomIndex] = temp;
        }


        return deck;
    }
    #region DataRecording Functionality
    /// <summary>
    /// Label the file header, needs to be done prior to every reset of the game to guarantee file header not null
    /// </summary>
    void SetFileHeader()
    {
        // Column order here must match the order GetDataString joins fields.
        string PlayerPosString = "P1xpos,P1ypos,P1zpos,P1Heading,";
        string TargetPosString = "Targetxpos,Targetypos,Targetzpos,Targetxvel,Targetyvel,Targetzvel,";
        string ContainmentAreaPosString = "Containmentxpos,Containmentypos,Containmentzpos,";
        string ControlsString = "W,A,S,D,Heading,";
        string TrialString = "targetcontained,trialtime";

        fileHeader = PlayerPosString + TargetPosString + ContainmentAreaPosString + ControlsString + TrialString;
    }
    /// <summary>
    /// Setup the data string for saving
    /// </summary>
    /// <returns></returns>
    string GetDataString()
    {

        //Player datastring
        string xp = herderAgent.position.x.ToString(CultureInfo.InvariantCulture);
        string yp = herderAgent.position.y.ToString(CultureInfo.InvariantCulture);
        string zp = herderAgent.position.z.ToString(CultureInfo.InvariantCulture);
        // Heading in radians measured from +x toward +z, range (-pi, pi]; facing +z gives about
        // 1.5708.
        string pHeading = Mathf.Atan2(herderAgent.forward.z, herderAgent.forward.x).ToString(CultureInfo.InvariantCulture);
        string playerPosString = xp + "," + yp + "," + zp + "," + pHeading + ",";

        //Target datastring
        string xt = targetObject.position.x.ToString(CultureInfo.InvariantCulture);
        string yt = targetObject.position.y.ToString(CultureInfo.InvariantCulture);
        string zt = targetObject.position.z.ToString(CultureInfo.InvariantCulture);
        string tvx = targetObject.GetComponent<Rigidbody>().velocity.x.ToString(CultureInfo.InvariantCulture);
        string tvy = targetObject.GetComponent<Rigidbody>().velocity.y.ToString(CultureInfo.InvariantCulture);
        string tvz = targetObject.GetComponent<Rigidbody>().velocity.z.ToString(CultureInfo.InvariantCulture);
        string targetString = xt + "," + yt + "," + zt + "," + tvx + "," + tvy + "," + tvz + ",";

        //Containment area position datastring
        string xc = containmentArea.localPosition.x.ToString(CultureInfo.InvariantCulture);
        string yc = containmentArea.localPosition.y.ToString(CultureInfo.InvariantCulture);
        string zc = containmentArea.localPosition.z.ToString(CultureInfo.InvariantCulture);
        string containmentString = xc + "," + yc + "," + zc + ",";

        //Player input datastring
        string KeyW = Input.GetKey(KeyCode.W).ToString();
        string KeyA = Input.GetKey(KeyCode.A).ToString();
        string KeyS = Input.GetKey(KeyCode.S).ToString();
        string KeyD = Input.GetKey(KeyCode.D).ToString();
        string playerInputString = KeyW + "," + KeyA + "," + KeyS + "," + KeyD + "," + Input.GetAxis("Mouse X").ToString(CultureInfo.InvariantCulture) + ",";

        //Trial data
        bool targetInTeritory = targetObject.GetComponent<TargetMovement_Controller>().inContainmentArea;
        string inGoal = targetInTeritory.ToString();
        // Seconds since the scene loaded, not since the trial began; subtract the first row's
        // value to get time within the trial.
        string time = Time.timeSinceLevelLoad.ToString(CultureInfo.InvariantCulture);
        string trialDataString = inGoal + "," + time;

        return playerPosString + targetString + containmentString + playerInputString + trialDataString;

    }
    #endregion
}
