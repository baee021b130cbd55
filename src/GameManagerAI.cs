using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManagerAI : MonoBehaviour
{
    public GameObject herderAgent;
    public GameObject targetHerd;
    [SerializeField]
    Rigidbody[] targetObjects;

    public GameObject Obstacles;
    Transform[] trObstacles;

    public Transform containmentArea;

    public Camera herderCamera;
    public Camera birdsEyeCamera;
    public bool birdsEyeView;

    float time;
    bool gameOver;

    // Start is called before the first frame update
    void Start()
    {        
        if (birdsEyeView)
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

        ResetGame();
    }   

    private void FixedUpdate()
    {
        // Time.deltaTime read inside FixedUpdate gives the fixed step, so time counts seconds of
        // simulated play.
        time += Time.deltaTime;
        // gameOver holds from the start of the game-over sequence until ResetGame, so each
        // episode end starts the sequence once.
        if (time > 120 && !gameOver)
        {
            StartCoroutine(RunGameOverSequence(false));
        }



        int t = 0;

        for (int i = 0; i < targetObjects.Length; i++)
        {
            if (targetObjects[i].GetComponent<TargetMovement_Controller>().inContainmentArea)
                t++;
        }
        // Three contained targets count as a win whatever the herd size.
        if (t >= 3 && !gameOver)
        {
            StartCoroutine(RunGameOverSequence(true));
        }

        if (birdsEyeView)
        {
            herderCamera.enabled = false;
            birdsEyeCamera.enabled = true;
            birdsEyeView = true;
        }
        else
        {
            birdsEyeCamera.enabled = false;
            herderCamera.enabled = true;
            birdsEyeView = false;
        }
    }

    IEnumerator RunGameOverSequence(bool win)
    {
        gameOver = true;
        // The 0.25 s wait lets the final state show before the reward is given and the targets are
        // moved.
        yield return new WaitForSeconds(0.25f);
        if (win)
        {
            herderAgent.GetComponent<TargetSelectorAI>().AddReward(1.0f);
            herderAgent.GetComponent<TargetSelectorAI>().EndEpisode();
        }
        else
        {
            herderAgent.GetComponent<TargetSelectorAI>().AddReward(-1.0f);
            herderAgent.GetComponent<TargetSelectorAI>().EndEpisode();
        }

        ResetGame();
    }

    public void ResetGame()
    {
        time = 0;
        gameOver = false;
        for (int i = 0; i < targetObjects.Length; i++)
        {
            // Random.Range with int arguments returns ints, so x is a whole number from -25 to 24
            // and z from -15 to 14; y keeps the local height.
            targetObjects[i].transform.localPosition = new Vector3(Random.Range(-25, 25), targetObjects[i].transform.localPosition.y, Random.Range(-15, 15));
            targetObjects[i].gameObject.GetComponent<TargetMovement_Controller>().active = true;
            // The area's trigger reports the move only at the next physics step, after the next
            // count of contained targets, so the old flag would end the new episode as well.
            targetObjects[i].gameObject.GetComponent<TargetMovement_Controller>().inContainmentArea = false;
        }
    }

    /// <summary>
    /// Returns only direct children, in hierarchy order; GetComponentsInChildren also returns the
    /// parent and deeper descendants, and these are skipped.
    /// </summary>
    Transform[] getChildren(GameObject parent)
    {
        Transform[] tParent = parent.GetComponentsInChildren<Transform>();
        Transform[] tChild = new Transform[parent.transform.childCount];

        int n = 0;
        foreach (Transform child in tParent)
        {
            if (child.parent == parent.transform)
            {
                tChild[n] = child;
                n++;
            }
        }

        return tChild;
    }

}
