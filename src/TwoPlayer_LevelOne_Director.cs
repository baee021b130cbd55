/*
 * Runs a two-player herding level as a loop of trials. Start gathers the dogs and animals, builds
 * the CSV header and sets up the first trial. Update waits until every dog's PlayerController has
 * newtrial set, starts the trial, and from then on checks each frame for a win, a timeout or a
 * Space press. While a trial is on, FixedUpdate appends one data row per physics step. When a
 * trial ends, TrialComplete either sets up the next trial or ends the level once enough trials are
 * won; trialSet and trialOn mark which phase is active.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;


public class TwoPlayer_LevelOne_Director : MonoBehaviour
{
    public float iniInterAnimalDistnace = 0.1f;

    public int numberOfInitialAnimals = 4;

    public float targetContainmentTime = 15f;
    public float maxTrialTime = 120;
    public int numberOfTrialsToWin = 3;
    int numberOfTrialsCap = 10;


    public GameObject dogPack;
    int numberOfDogs;
    Vector3[] dog_start_positions;
    [SerializeField]


    GameObject[] dogs;

    public GameObject Herd;
    int numberOfAnimals;
    public Vector3 minAnimalResetPosition;
    public Vector3 maxAnimalResetPosition;
    [SerializeField] Rigidbody[] animals;

    public GameObject targetGoal;
    int numberOfTargetsCompleted;
    bool allAnimalsInGoal;

    public GameObject instructionsText, trialSuccessText, trialFailedText, levelCompleteText;

    /// <summary>
    /// These are the region ids drawn for the goal; SetUpTrial splits them into the groups 1–3 and
    /// 7–9.
    /// </summary>
    int[] possibleTargetRegions = new int[] {1,2,3,7,8,9};

    bool trialOn, trialSet;
    int trialNumber;
    bool trialWin;
    int numberOfWins;
    int currentTargetRegion;
    float trialStartTime;
    float targetTime;


    string fileHeader;

    GameObject playerInfo;
    string gameFilePath;
    void Start()
    {
        trialSet = false;
        trialOn = false;
        levelCompleteText.SetActive(false);
        trialSuccessText.SetActive(false);
        trialFailedText.SetActive(false);

        numberOfDogs = dogPack.transform.childCount;
        Transform[] dog_Children = dogPack.GetComponentsInChildren<Transform>();
        dogs = new GameObject[numberOfDogs];
        dog_start_positions = new Vector3[numberOfDogs];

        // GetComponentsInChildren lists the parent first and then descendants depth first, so
        // stepping by two reaches every dog only if each dog has exactly one transform below it.
        int childrenCounter = 1;//excluding parent object

        for (int i = 0; i < numberOfDogs; i++)
        {
            dogs[i] = dog_Children[childrenCounter].gameObject;
            dog_start_positions[i] = dogs[i].transform.position;

            childrenCounter += 2;
        }

        

        animals = Herd.GetComponentsInChildren<Rigidbody>();
        numberOfAnimals = Herd.GetComponentsInChildren<Rigidbody>().Length;


        SetFileHeader();

        SetUpTrial();
    }

    void Update()
    {

        // Escape leaves at once by loading the scene at build index 0, whatever the trial state.
        if (Input.GetKeyDown(KeyCode.Escape)) SceneManager.LoadSceneAsync(0);

        bool keyDown = false;
        if (Input.GetKeyDown(KeyCode.Space)) 
            keyDown = true;


                                          //Run Game
        if (trialSet)
        {
            if (!trialOn)
            {
                // A player is ready once its dog's newtrial latch is set by Space or Fire1.
                int playersReady = 0;

                for (int i = 0; i < numberOfDogs; i++)
                {
                    if (dogs[i].GetComponent<PlayerController>().newtrial) playersReady++;
                }

                // Start times are reset on every waiting frame, so the trial clock counts from
                // when the players became ready; StartTrial resets them again after its one-second
                // delay.
                trialStartTime = Time.timeSinceLevelLoad;
                targetTime = trialStartTime;

                
                    if (playersReady == numberOfDogs)
                    {
                        trialOn = true;

                        StartCoroutine(StartTrial());
                    }

                
            }//Proceedd with Trial
            else
            {
                RunTrial(keyDown);
            }
        }
    }

    private void FixedUpdate()
    {
        if (trialOn)
        {
            // Rows are written at the physics rate, so the number of rows per second follows the
            // fixed timestep.
            GetComponent<DataRecorder>().SaveData(GetDataString());
        }
    }



    void SetUpTrial()
    {
        // Animals are hidden and repositioned, and dogs return to their start positions with
        // newtrial cleared, so each player must signal readiness again.
        GetComponent<Herd_Functions>().DisplayAllAnimals(false);
        GetComponent<Herd_Functions>().SetRandomAnimalPositions(minAnimalResetPosition, maxAnimalResetPosition, iniInterAnimalDistnace);

        for(int i = 0; i < dogs.Length; i++)
        {
            dogs[i].transform.position = dog_start_positions[i];
            dogs[i].GetComponent<PlayerController>().newtrial = false;
        }
        targetGoal.SetActive(false);

        int nextRegionIndex = 0;
        // Regions alternate between the two groups. A value of 0 means no trial has run yet, so
        // any of the six may come; after 7, 8 or 9 the next is 1, 2 or 3, and after 1, 2 or 3 it
        // is 7, 8 or 9, since integer Random.Range excludes its upper bound.
        if (currentTargetRegion == 0)
        {
            nextRegionIndex = Random.Range(0, 6);
        }
        else if (currentTargetRegion > 3)
        {
            nextRegionIndex = Random.Range(0, 3);
        }
        else
        {
            nextRegionIndex = Random.Range(3, 6);
        }

        currentTargetRegion = possibleTargetRegions[nextRegionIndex];

        print(currentTargetRegion);

        trialNumber++;

        // Date and time are zero-padded, so different moments give different names.
        string trialName = "LevelOne_Trial" + trialNumber.ToString() + "_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture);
        GetComponent<DataRecorder>().InitializeDataRecording(trialName, gameFilePath, fileHeader);

        instructionsText.SetActive(true);
        trialSet = true;
    }

    IEnumerator StartTrial()
    {
        trialWin = false;
        instructionsText.SetActive(false);

        //wait 1 sec
        yield return new WaitForSeconds(1f);

        GetComponent<Herd_Functions>().DisplayAllAnimals(true);
        targetGoal.SetActive(true);

        trialStartTime = Time.timeSinceLevelLoad;
        targetTime = trialStartTime;

        yield return null;
    }

    void RunTrial(bool stopTrial)
    {
        // Space ends the trial at once, and it is reported as not won.
        if (stopTrial)
        {
            trialOn = false;
            trialSet = false;
            GetComponent<DataRecorder>().StopDataRecording();
            StartCoroutine(TrialComplete(trialWin));
        }

        if (!trialWin)
        {
            //Check if max trial time is over/ if game is complete or not 
            if (Time.timeSinceLevelLoad - trialStartTime < maxTrialTime)
            {
                allAnimalsInGoal = GetComponent<Herd_Functions>().HerdCollected_InTarget(targetGoal);
                // targetTime follows the clock while any animal is outside the goal, so only
                // unbroken containment counts: with all animals in from second 40 and
                // targetContainmentTime 15, the win comes on the first frame after second 55.
                if (!allAnimalsInGoal) targetTime = Time.timeSinceLevelLoad;
                if (Time.timeSinceLevelLoad - targetTime > targetContainmentTime)
                {

                    //Trial Won.
                    trialOn = false;
                    trialSet = false;
                    trialWin = true;
                    numberOfWins++;
                    GetComponent<DataRecorder>().StopDataRecording();
                    StartCoroutine(TrialComplete(trialWin));
                }
            }
            // Trial not won but maximum time reached
            else
            {
                // maxTrialTime is measured from trialStartTime: with 120, a trial started at
                // second 10 fails after second 130.
                trialOn = false;
                trialSet = false;
                GetComponent<DataRecorder>().StopDataRecording();
                StartCoroutine(TrialComplete(trialWin));
            }
        }
    }

    void SetFileHeader()
    {
        //Header Names:
        string doghead = "numberOfDogs,";
        for (int i = 0; i < numberOfDogs; i++)
        {
            // Three columns per dog, matching the order written in GetDataString.
            doghead += "dog" + (i+1) + "_xpos,dog" + (i + 1) + "_zpos,dog" + (i+1) + "_touch,";
        }
        // The header and each row both loop over numberOfAnimals, fixed in Start, so every row has
        // 2 + 5 × numberOfAnimals animal fields, for example 22 for four animals.
        string animalhead = "numberOfAnimals, numActiveAnimals,";
        for (int i = 0; i < numberOfAnimals; i++)
        {
            animalhead += "animal"+ (i + 1) +"_xpos,animal" + (i+1) +"_zpos,animal" + (i+1) + "_xvel,animal" +(i+1) +"_zvel,animal" + (i+1) + "_active,";

        }

        string targethead = "target_xpos, target_zpos, target_region, allAnimalsInGoal, numTargetsCompleted,";

        // With two dogs and four animals, the header totals 1 + 6 + 2 + 20 + 5 + 2 = 36 columns.
        string winhead = "numberOfWins, trialtime";


        //Final Name:
        fileHeader = doghead + animalhead + targethead + winhead;

    }

    string GetDataString()
    {
        //Number of Dogs
        string dogData = numberOfDogs.ToString() + ",";
        for (int i = 0; i < numberOfDogs; i++)
        {
            // Invariant culture keeps a dot as the decimal mark, so no number adds a stray comma
            // to the row.
            dogData += dogs[i].transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + dogs[i].transform.position.z.ToString(CultureInfo.InvariantCulture) + "," + dogs[i].GetComponent<PlayerController>().newtrial.ToString() + ",";
        }
        string animalData = numberOfAnimals.ToString() + "," + GetComponent<Herd_Functions>().NumberOfActiveAnimals().ToString() + ",";
        for (int i = 0; i < numberOfAnimals; i++)
        {
            animalData +=  animals[i].transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + animals[i].transform.position.z.ToString(CultureInfo.InvariantCulture) + "," + animals[i].GetComponent<Rigidbody>().velocity.x.ToString(CultureInfo.InvariantCulture) + "," + animals[i].GetComponent<Rigidbody>().velocity.z.ToString(CultureInfo.InvariantCulture) + "," + animals[i].GetComponent<TargetMovement_Controller>().active.ToString() + ",";

        }

        string targetData = targetGoal.transform.position.x.ToString(CultureInfo.InvariantCulture) + "," + targetGoal.transform.position.z.ToString(CultureInfo.InvariantCulture) + "," + currentTargetRegion.ToString() + "," + allAnimalsInGoal.ToString() + "," + numberOfTargetsCompleted.ToString() + ",";

        // trialtime is the time since the level loaded, not since the trial started.
        string winData = numberOfWins.ToString() + "," + Time.timeSinceLevelLoad.ToString(CultureInfo.InvariantCulture);


        //Final Row:
        return dogData + animalData + targetData + winData;
    }

    IEnumerator TrialComplete(bool trialstatus)
    {
        // The herd and goal are hidden before any message, so they stay out of view during the
        // wait.
        GetComponent<Herd_Functions>().DisplayAllAnimals(false);
        targetGoal.SetActive(false);

        if (trialstatus)
        {
            trialstatus = false;
            // Wins accumulate across trials and are not reset here, so losses do not undo earlier
            // wins.
            if (numberOfWins >= numberOfTrialsToWin)
            {
                //Game Completed
                yield return new WaitForSeconds(1f);
                StartCoroutine(LevelComplete());
            }
            else {
                trialSuccessText.SetActive(true);
                yield return new WaitForSeconds(3f);
                trialSuccessText.SetActive(false);
                // SetUpTrial sets trialSet again, which resumes the ready check in Update.
                SetUpTrial();
            }
            
        }
        else
        {
            trialFailedText.SetActive(true);
            yield return new WaitForSeconds(3f);
            trialFailedText.SetActive(false);
            SetUpTrial();
        }
    }

    IEnumerator LevelComplete()
    {
        levelCompleteText.SetActive(true);
        yield return new WaitForSeconds(4f);
        levelCompleteText.SetActive(false);

        // The menu scene is loaded by name, so it must be listed in the build settings.
        SceneManager.LoadSceneAsync("MenuScreen_Defense_2Player");
    }

  

}
