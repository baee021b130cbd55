/*
 * Runs herding trials. Start selects a camera, gathers the target rigidbodies under targetHerd and
 * the obstacle children, creates the output folder and, unless TCP control is on, begins the first
 * trial through ResetGame. ResetGame places the herder and targets from the ini list, from the
 * Simulator_Client data or from the inspector start fields, then opens a CSV file and enables the
 * herder. FixedUpdate appends one row per physics step from GetDataString, in the column order
 * SetFileHeader writes. When HerdContainedCheck finds every target contained, it closes the file
 * and then either reports completion to Simulator_Client or starts the next trial.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager_Simulation : MonoBehaviour {

    public string participantID = "FWSimulation";

    /// <summary>
    /// Inserted into each non-TCP CSV file name between the trial number and the fixed
    /// "Part_FWSimulation" part.
    /// </summary>
    public string fileNameIDString = "FWHerding";

    public Transform herderAgent; // The Herder agent
    public GameObject targetHerd; // The target object
    /// <summary>
    /// Replaced in Start by every Rigidbody under targetHerd. Only element 0 is logged and placed
    /// from ini or TCP parameters, while HerdContainedCheck requires all of them to be contained.
    /// </summary>
    [SerializeField] private Rigidbody[] targetObjects; // The target object
    public GameObject Obstacles; // Obstacles in the Field
    private Transform[] trObstacles;

    public Transform containmentArea;

    /// <summary>
    /// Copied into Time.timeScale in Awake. At 5, the game clock, the physics steps and the
    /// trialtime column advance five times faster than real time.
    /// </summary>
    public float timeScale = 5f;

    public Camera herderCamera;
    public Camera birdsEyeCamera;
    public bool birdsEyeView;

    private string fileHeader;
    private string csvDataFilePath;
    private bool recordingON;

    public int trial_identifier;

    /// <summary>
    /// Start pose used only when neither the ini list nor TCP control supplies one. Heading_0 is in
    /// radians because it goes through Mathf.Cos and Mathf.Sin, so 0 faces +x and 1.5708 faces +z.
    /// </summary>
    public float P1xpos_0;
    public float P1zpos_0;
    public float Targetxpos_0;
    public float Targetzpos_0;
    public float Heading_0;

    /// <summary>
    /// Index of the next ini row to run; it starts at 0 and rises by one after each row is applied.
    /// </summary>
    private int simulationNumber;
    public bool useIniFileDate;
    public bool useTCP_Control;
    public bool recordData;

    
    void Awake()
    {
        // Set in Awake, before any Start or FixedUpdate, so the whole run uses the scaled clock.
        Time.timeScale = timeScale;
    }

    // Start is called before the first frame update
    void Start() {
        // With TCP control the herder stays inactive until ResetGame opens a recording and
        // reactivates it.
        if (useTCP_Control) {
            herderAgent.gameObject.GetComponent<Herder_DMPController>().active = false;
        }

        // Overrides the inspector value, so ResetGame opens a CSV file whenever none is open.
        recordData = true;
        if (birdsEyeView) {
            herderCamera.enabled = false;
            birdsEyeCamera.enabled = true;
        } else {
            birdsEyeCamera.enabled = false;
            herderCamera.enabled = true;
        } 
        
        targetObjects = targetHerd.GetComponentsInChildren<Rigidbody>();
        trObstacles = getChildren(Obstacles);

        // The TCP folder ends in a slash because ResetGame appends "simData.csv" to it directly
        // when deleting the previous file.
        if (useTCP_Control) {
            csvDataFilePath = Application.dataPath + "/SimData/"; 
        } else {
            csvDataFilePath = Application.dataPath + "/OutData/CSV"; 
        }

        // Make the directory if it doesn't exist
        if (!Directory.Exists(csvDataFilePath)) {
            Directory.CreateDirectory(csvDataFilePath);
        }

        // In TCP mode nothing is placed and no file is opened here; the first trial starts only
        // when ResetGame is called.
        if (!useTCP_Control) {
            ResetGame();
        }
    }

    // Update is called once per frame
    void FixedUpdate() {

        // Change to Birds Eye Camera
        if(birdsEyeView)
        {
            // Runs every physics step, so flipping birdsEyeView at runtime switches cameras on the
            // next step.
            herderCamera.enabled = false;
            birdsEyeCamera.enabled = true;            
            birdsEyeView = true;
        }
        else
        {
            //Change to Robot Camera
            birdsEyeCamera.enabled = false;
            herderCamera.enabled = true;
            birdsEyeView = false;
        }

        // SaveData is called at the end of the frame update to ensure that the data
        // recorded for that frame is the most updated
        if (recordingON) {
            // One row per physics step, written after this step's positions. While recordingON is
            // false, as between trials, nothing is written.
            GetComponent<DataRecorder>().SaveData(GetDataString());
        }
        
    }

    /// <summary>
    /// Disables the target controller, applies one start state, then opens a file only if none is
    /// open. The caller must stop an open recording first, as HerdContainedCheck does, or the next
    /// trial keeps writing to the same file.
    /// </summary>
    public void ResetGame() {

        // Disable the Target controller 
        targetObjects[0].GetComponent<TargetMovement_Controller>().active = false;

        // Update positions for the herding agent and target object.
        if (useIniFileDate) {
            // After the last entry of the trial list the herder stops and no trial starts.
            if (simulationNumber >= GetComponent<iniDataReader>().ini_Data.Count) {
                // With three rows, calls with simulationNumber 0, 1 and 2 run trials. The fourth
                // call sees 3 >= 3, deactivates the herder and returns before any file is opened,
                // ending the run.
                herderAgent.gameObject.GetComponent<Herder_DMPController>().active = false;
                return;
            }
            SetTrialParameters(simulationNumber);
            simulationNumber++;
        } else if (useTCP_Control) {
            // Delete the simData.csv file and
            // Get the new set of parameters for the simulation over from python script
            File.Delete(csvDataFilePath + "simData.csv");
            // Every TCP run records under the same name, so the previous run's simData.csv is
            // deleted before the new parameters are applied and a new file is opened.
            GetTrialParameters();
        } else {
            // Only this branch places and reactivates every target, all on the same point; the
            // other two branches handle targetObjects[0] only.
            herderAgent.position = new Vector3(P1xpos_0, herderAgent.position.y, P1zpos_0);
            herderAgent.forward = new Vector3(Mathf.Cos(Heading_0), 0, Mathf.Sin(Heading_0));

            for (int i = 0; i < targetObjects.Length; i++) {
                targetObjects[i].position = new Vector3(Targetxpos_0, targetObjects[i].position.y, Targetzpos_0);
                targetObjects[i].GetComponent<TargetMovement_Controller>().active = true;
            }
        }
        
        if (recordData && !recordingON) {
            // create Header values for csv file
            SetFileHeader();
            
            // create filename
            string fileName = "";
            // TCP runs always write simData. Other runs get a name like
            // trialIdentifier07_FWHerding_Part_FWSimulation_ followed by the timestamp, since the
            // "00" format pads 7 to 07 but leaves 123 unchanged.
            if (useTCP_Control) {
                fileName = "simData";
            } else {
                // Date and time are zero-padded, down to milliseconds, so trials that start at
                // different moments get different names.
                fileName = "trialIdentifier"+trial_identifier.ToString("00")+"_"+fileNameIDString+"_"+"Part_FWSimulation"+"_"+
                            System.DateTime.Now.ToString("yyyyMMdd_HHmmssfff", CultureInfo.InvariantCulture);
            }
            
            // create the csv file and intialize the stream writer
            GetComponent<DataRecorder>().InitializeDataRecording(fileName, csvDataFilePath + "/", fileHeader);
            // The herder is enabled only inside this block, so it starts moving once the file is
            // open and rows begin to be written.
            recordingON = true;

            // Enable the herding agent
            herderAgent.gameObject.GetComponent<Herder_DMPController>().active = true;
        }


    }

    /// <summary>
    /// Copies row trialNum of the ini list into trial_identifier, the herder pose and controller
    /// gains, and target 0's position. trialNum must be below the list count, which ResetGame
    /// checks. The heading is in radians, as in the default branch. Target 0's controller, which
    /// ResetGame disabled, is enabled again at the end.
    /// </summary>
    public void SetTrialParameters(int trialNum) {
        trial_identifier = GetComponent<iniDataReader>().ini_Data[trialNum].trialID;
        herderAgent.position = new Vector3(GetComponent<iniDataReader>().ini_Data[trialNum].herder_InitialXPos, herderAgent.position.y,
            GetComponent<iniDataReader>().ini_Data[trialNum].herder_InitialZPos);
        herderAgent.forward = new Vector3(Mathf.Cos(GetComponent<iniDataReader>().ini_Data[trialNum].herder_InitialOriAngle), 0,
            Mathf.Sin(GetComponent<iniDataReader>().ini_Data[trialNum].herder_InitialOriAngle));

        targetObjects[0].position = new Vector3(GetComponent<iniDataReader>().ini_Data[trialNum].target_InitialXPos, targetObjects[0].position.y,
            GetComponent<iniDataReader>().ini_Data[trialNum].target_InitialZPos);

        herderAgent.GetComponent<Herder_DMPController>().offSet = GetComponent<iniDataReader>().ini_Data[trialNum].offSet;

        herderAgent.GetComponent<Herder_DMPController>().b = GetComponent<iniDataReader>().ini_Data[trialNum].b;
        herderAgent.GetComponent<Herder_DMPController>().kg = GetComponent<iniDataReader>().ini_Data[trialNum].kg;
        herderAgent.GetComponent<Herder_DMPController>().c1 = GetComponent<iniDataReader>().ini_Data[trialNum].c1;
        herderAgent.GetComponent<Herder_DMPController>().c2 = GetComponent<iniDataReader>().ini_Data[trialNum].c2;

        // Forcing Function parameters
        herderAgent.GetComponent<Herder_DMPController>().ko = GetComponent<iniDataReader>().ini_Data[trialNum].ko;
        herderAgent.GetComponent<Herder_DMPController>().c3 = GetComponent<iniDataReader>().ini_Data[trialNum].c3;
        herderAgent.GetComponent<Herder_DMPController>().c4 = GetComponent<iniDataReader>().ini_Data[trialNum].c4;
        herderAgent.GetComponent<Herder_DMPController>().c5 = GetComponent<iniDataReader>().ini_Data[trialNum].c5;

        herderAgent.GetComponent<Herder_DMPController>().c3_obs_G = GetComponent<iniDataReader>().ini_Data[trialNum].c3_obs_G;
        herderAgent.GetComponent<Herder_DMPController>().c4_obs_G = GetComponent<iniDataReader>().ini_Data[trialNum].c4_obs_G;

        // Enable the Target controller 
        targetObjects[0].GetComponent<TargetMovement_Controller>().active = true;
    }


    /// <summary>
    /// Works like SetTrialParameters but reads the single parameter set held by Simulator_Client.
    /// trial_identifier is left unchanged, which does not matter here because TCP runs use a fixed
    /// file name.
    /// </summary>
    public void GetTrialParameters() {
        herderAgent.position = new Vector3(GetComponent<Simulator_Client>().ini_Data.herder_InitialXPos, herderAgent.position.y,
            GetComponent<Simulator_Client>().ini_Data.herder_InitialZPos);
        herderAgent.forward = new Vector3(Mathf.Cos(GetComponent<Simulator_Client>().ini_Data.herder_InitialOriAngle), 0,
            Mathf.Sin(GetComponent<Simulator_Client>().ini_Data.herder_InitialOriAngle));

        targetObjects[0].position = new Vector3(GetComponent<Simulator_Client>().ini_Data.target_InitialXPos, targetObjects[0].position.y,
            GetComponent<Simulator_Client>().ini_Data.target_InitialZPos);

        herderAgent.GetComponent<Herder_DMPController>().offSet = GetComponent<Simulator_Client>().ini_Data.offSet;

        herderAgent.GetComponent<Herder_DMPController>().b = GetComponent<Simulator_Client>().ini_Data.b;
        herderAgent.GetComponent<Herder_DMPController>().kg = GetComponent<Simulator_Client>().ini_Data.kg;
        herderAgent.GetComponent<Herder_DMPController>().c1 = GetComponent<Simulator_Client>().ini_Data.c1;
        herderAgent.GetComponent<Herder_DMPController>().c2 = GetComponent<Simulator_Client>().ini_Data.c2;

        // Forcing Function parameters
        herderAgent.GetComponent<Herder_DMPController>().ko = GetComponent<Simulator_Client>().ini_Data.ko;
        herderAgent.GetComponent<Herder_DMPController>().c3 = GetComponent<Simulator_Client>().ini_Data.c3;
        herderAgent.GetComponent<Herder_DMPController>().c4 = GetComponent<Simulator_Client>().ini_Data.c4;
        herderAgent.GetComponent<Herder_DMPController>().c5 = GetComponent<Simulator_Client>().ini_Data.c5;

        herderAgent.GetComponent<Herder_DMPController>().c3_obs_G = GetComponent<Simulator_Client>().ini_Data.c3_obs_G;
        herderAgent.GetComponent<Herder_DMPController>().c4_obs_G = GetComponent<Simulator_Client>().ini_Data.c4_obs_G;

        // Enable the Target controller 
        targetObjects[0].GetComponent<TargetMovement_Controller>().active = true;
    }

    // ----------- based on children.cs  -------------------- //
    Transform[] getChildren(GameObject parent)
    {
        // Returns only the direct children of parent. GetComponentsInChildren also yields the
        // parent itself and deeper levels, so a transform is kept only if its parent is parent
        // itself. For a root with two children that each have one child, five transforms come back
        // and two are kept.
        Transform[] temp_transforms = parent.GetComponentsInChildren<Transform>();
        Transform[] trArray = new Transform[parent.transform.childCount]; // assign transform array with just level 1 children's transforms
        int i = 0;
        foreach (Transform g in temp_transforms)
        {
            if(g.parent == parent.transform)
            {
                trArray[i] = g; // add the child gameObject
                i++;
            }

        }
        return trArray;

    }

    private void SetFileHeader()
    {
        // Header portions for each of the objects, concatenate at the end
        string header_P1 = "P1xpos,P1ypos,P1zpos,P1Heading,";
        // Fifteen columns: four for the herder, six for target 0, three for the containment area
        // and two others. GetDataString must write its values in this same order.
        string header_Target = "Targetxpos,Targetypos,Targetzpos,Targetxvel,Targetyvel,Targetzvel,";
        string header_containmentArea = "Containmentxpos,Containmentypos,Containmentzpos,";
        string header_other = "targetcontained,trialtime";

        fileHeader = header_P1 + header_Target + header_containmentArea + header_other;
    }

    // Load data
    string GetDataString() {
        // The heading is Atan2(forward.z, forward.x), which inverts the Cos/Sin setup: a start
        // heading of 0.5 rad logs 0.5, and results fall between -π and π. InvariantCulture keeps
        // '.' as the decimal mark, so commas only separate columns.
        string data_P1 = herderAgent.position.x.ToString(CultureInfo.InvariantCulture) + "," + 
                              herderAgent.position.y.ToString(CultureInfo.InvariantCulture) + "," + 
                              herderAgent.position.z.ToString(CultureInfo.InvariantCulture) + "," + 
                              (Mathf.Atan2(herderAgent.forward.z, herderAgent.forward.x)).ToString(CultureInfo.InvariantCulture) + ",";

        string data_Target = targetObjects[0].position.x.ToString(CultureInfo.InvariantCulture) + "," + 
                                  targetObjects[0].position.y.ToString(CultureInfo.InvariantCulture) + "," + 
                                  targetObjects[0].position.z.ToString(CultureInfo.InvariantCulture) + "," +
                                  targetObjects[0].GetComponent<Rigidbody>().velocity.x.ToString(CultureInfo.InvariantCulture) + "," +
                                  targetObjects[0].GetComponent<Rigidbody>().velocity.y.ToString(CultureInfo.InvariantCulture) + "," + 
                                  targetObjects[0].GetComponent<Rigidbody>().velocity.z.ToString(CultureInfo.InvariantCulture) + ",";

        // The containment area is logged by its local position, while the herder and target use
        // world position.
        string data_containmentArea = containmentArea.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," + 
                                       containmentArea.localPosition.y.ToString(CultureInfo.InvariantCulture) + "," + 
                                       containmentArea.localPosition.z.ToString(CultureInfo.InvariantCulture) + ",";

        // The bool is appended with its default text, True or False. trialtime is scaled game time
        // since the scene loaded.
        string data_other = targetObjects[0].GetComponent<TargetMovement_Controller>().inContainmentArea + "," +
                            Time.timeSinceLevelLoad.ToString(CultureInfo.InvariantCulture);
        return data_P1 + data_Target + data_containmentArea + data_other;


    }

    /// <summary>
    /// Counts targets whose controller reports targetContained. Once all are contained, it closes
    /// the CSV file before any reset, so ResetGame opens a fresh one. With an empty targetObjects,
    /// the count of 0 already meets the length of 0.
    /// </summary>
    public void HerdContainedCheck() {
        int targetsContained = 0;
        for (int i = 0; i < targetObjects.Length; i++) {
            if (targetObjects[i].GetComponent<TargetMovement_Controller>().targetContained) {
                targetsContained++;
            }
        }

        Debug.Log("Targets Contained: " + targetsContained);
        if (targetsContained >= targetObjects.Length) {
            if (recordingON) {
                // Stop recording CSV data
                recordingON = false;
                GetComponent<DataRecorder>().StopDataRecording();
            }
            
            // In TCP mode the herder is stopped and Simulator_Client is told the run is done,
            // instead of starting another trial.
            if (useTCP_Control) {
                // Stop the agent controller
                herderAgent.gameObject.GetComponent<Herder_DMPController>().active = false;
                // Clean up
                GetComponent<Simulator_Client>().SendSimulationDone();
            } else {
                ResetGame();
            }
        }
    }
}
