/*
 * Runs repeated herding trials with the game clock scaled by timeScale. Start selects a camera,
 * gathers the target rigidbodies and obstacle children, creates the CSV folder and starts the
 * first trial through ResetGame. Each ResetGame call closes any open CSV file, places the herder
 * and targets from the next ini row or from the inspector start fields, and opens a new file.
 * FixedUpdate writes one row per physics step while recording, in the column order SetFileHeader
 * sets, and HerdContainedCheck calls ResetGame once every target is contained.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager_Simulation_old : MonoBehaviour {

    public string participantID = "FWSimulation";

    public string fileNameIDString = "FWHerding";

    public Transform herderAgent; // The Herder agent
    public GameObject targetHerd; // The target object
    /// <summary>
    /// Replaced in Start by every Rigidbody under targetHerd; only element 0 is logged and placed
    /// from ini rows.
    /// </summary>
    [SerializeField] private Rigidbody[] targetObjects; // The target object
    public GameObject Obstacles; // Obstacles in the Field
    private Transform[] trObstacles;

    public Transform containmentArea;

    /// <summary>
    /// Copied into Time.timeScale in Awake; at 15, fifteen seconds of game time pass per real
    /// second.
    /// </summary>
    public float timeScale = 15f;

    public Camera herderCamera;
    public Camera birdsEyeCamera;
    public bool birdsEyeView;

    private string fileHeader;
    private string csvDataFilePath;
    private bool recordingON;

    public int trial_identifier;

    /// <summary>
    /// Start pose used when useIniFileDate is off. Heading_0 is in radians, so 0 faces +x and
    /// 1.5708 faces +z.
    /// </summary>
    public float P1xpos_0;
    public float P1zpos_0;
    public float Targetxpos_0;
    public float Targetzpos_0;
    public float Heading_0;

    /// <summary>
    /// Index of the next ini row; it starts at 0 and rises by one after each row is applied.
    /// </summary>
    private int simulationNumber;
    public bool useIniFileDate;
    public bool recordData;

    
    void Awake()
    {
        Time.timeScale = timeScale;
    }

    // Start is called before the first frame update
    void Start() {
        if(birdsEyeView)
        {
            herderCamera.enabled = false;
            birdsEyeCamera.enabled = true;
        }
        else
        {
            birdsEyeCamera.enabled = false;
            herderCamera.enabled = true;
        } 
        
        targetObjects = targetHerd.GetComponentsInChildren<Rigidbody>();
        trObstacles = getChildren(Obstacles);

        // No trailing slash here; ResetGame adds one when it opens the file.
        csvDataFilePath = Application.dataPath + "/OutData/CSV"; 
        // Make the directory if it doesn't exist
        if (!Directory.Exists(csvDataFilePath)) {
            Directory.CreateDirectory(csvDataFilePath);
        }

        // The first trial starts here, so targetObjects must be filled above before ResetGame
        // indexes it.
        ResetGame();
        
        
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
            // One row per physics step. Nothing is written after ResetGame reaches the end of the
            // ini list, because it has already cleared recordingON and returns before reopening.
            GetComponent<DataRecorder>().SaveData(GetDataString());
        }
        
    }

    /// <summary>
    /// Closing the open file first lets the block below open a new one, so each call yields a
    /// separate CSV file for its trial.
    /// </summary>
    public void ResetGame() {
        if (recordingON) {
            // Stop recording CSV data
            recordingON = false;
            GetComponent<DataRecorder>().StopDataRecording();
        }

        // Disable the Target controller 
        targetObjects[0].GetComponent<TargetMovement_Controller>().active = false;

        // Update positions for the herding agent and target object.
        if (useIniFileDate) {
            // After the last entry of the trial list the herder stops and no trial starts.
            if (simulationNumber >= GetComponent<iniDataReader>().ini_Data.Count) {
                // With two rows, calls with simulationNumber 0 and 1 run trials. The third call
                // sees 2 >= 2, deactivates the herder and returns with no file open.
                herderAgent.gameObject.GetComponent<Herder_DMPController>().active = false;
                return;
            }
            SetTrialParameters(simulationNumber);
            simulationNumber++;
        } else {
            // Only this branch reactivates every target, all placed on one point;
            // SetTrialParameters handles target 0 only.
            herderAgent.position = new Vector3(P1xpos_0, herderAgent.position.y, P1zpos_0);
            herderAgent.forward = new Vector3(Mathf.Cos(Heading_0), 0, Mathf.Sin(Heading_0));

            for (int i = 0; i < targetObjects.Length; i++) {
                targetObjects[i].position = new Vector3(Targetxpos_0, targetObjects[i].position.y, Targetzpos_0);
                targetObjects[i].GetComponent<TargetMovement_Controller>().active = true;
            }
        }
        
        
        // trial_identifier is never set from ini rows, so its inspector value names every file; 3
        // becomes 03 under the "00" format, and the millisecond timestamp separates one trial's
        // file from the next.
        if (recordData && !recordingON) {
            // create Header values for csv file
            SetFileHeader();
            
            // create filename
            string fileName = "";
           
            // Date and time are zero-padded, down to milliseconds, so trials that start at
            // different moments get different names.
            fileName = "trialIdentifier"+trial_identifier.ToString("00")+"_"+fileNameIDString+"_"+"Part_FWSimulation"+"_"+
                        System.DateTime.Now.ToString("yyyyMMdd_HHmmssfff", CultureInfo.InvariantCulture);
            
            // create the csv file and intialize the stream writer
            GetComponent<DataRecorder>().InitializeDataRecording(fileName, csvDataFilePath + "/", fileHeader);
            recordingON = true;
        }


    }

    /// <summary>
    /// Copies row trialNum of the ini list into the herder pose, its controller gains and target
    /// 0's position, then enables target 0's controller again. trialNum must be below the list
    /// count, which ResetGame checks. The heading is in radians.
    /// </summary>
    public void SetTrialParameters(int trialNum) {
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

        // Enable the Target controller 
        targetObjects[0].GetComponent<TargetMovement_Controller>().active = true;
    }


    // ----------- based on children.cs  -------------------- //
    Transform[] getChildren(GameObject parent)
    {
        // Keeps only transforms whose parent is parent itself, since GetComponentsInChildren also
        // returns the parent and deeper descendants. For two children with one child each, five
        // come back and two are kept.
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
        // Fifteen columns, which GetDataString must fill in the same order.
        string header_Target = "Targetxpos,Targetypos,Targetzpos,Targetxvel,Targetyvel,Targetzvel,";
        string header_containmentArea = "Containmentxpos,Containmentypos,Containmentzpos,";
        string header_other = "targetcontained,trialtime";

        fileHeader = header_P1 + header_Target + header_containmentArea + header_other;
    }

    // Load data
    string GetDataString() {
        // Atan2(forward.z, forward.x) inverts the Cos/Sin heading setup, so a start heading of 0.5
        // rad logs 0.5. InvariantCulture keeps '.' as the decimal mark, so commas only split
        // columns.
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

        // The containment area is logged by local position, while the herder and target use world
        // position.
        string data_containmentArea = containmentArea.localPosition.x.ToString(CultureInfo.InvariantCulture) + "," + 
                                       containmentArea.localPosition.y.ToString(CultureInfo.InvariantCulture) + "," + 
                                       containmentArea.localPosition.z.ToString(CultureInfo.InvariantCulture) + ",";

        string data_other = targetObjects[0].GetComponent<TargetMovement_Controller>().inContainmentArea + "," +
                            Time.timeSinceLevelLoad.ToString(CultureInfo.InvariantCulture);
        return data_P1 + data_Target + data_containmentArea + data_other;


    }

    /// <summary>
    /// Counts targets whose controller reports targetContained and starts the next trial once all
    /// are. ResetGame closes the current file itself, so no stop is needed here.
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
            ResetGame();
        }
    }
}
