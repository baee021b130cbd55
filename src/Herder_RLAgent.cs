/*
 * ML-Agents agent that learns to push one herd animal into a containment region. Each action step
 * first scores progress, then applies three discrete action branches: forward/back, left/right and
 * rotation. OnEpisodeBegin hands resetting to the game manager, and Heuristic maps the keys to the
 * first two branches for manual play.
 */
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Actuators;
using Unity.MLAgents.Sensors;

public class Herder_RLAgent : Agent
{
    public Transform containmentRegion;
    public GameObject targetHerd;
    private Rigidbody[] targetObjects;
    private int[] targetorder;
    private int currentTargetNumber;
    private float currentTargetDistanceToContainment;

    public float movementSpeed = 5.0f;
    private float rotationAngle = 5.0f;
    public GameManager_RL gameManager;
    // Start is called before the first frame update
    void Start()
    {
        // currentTargetNumber is not changed anywhere in this class, so the agent tracks the first
        // Rigidbody under targetHerd.
        currentTargetNumber = 0;

        targetObjects = targetHerd.GetComponentsInChildren<Rigidbody>();
    }

    public override void OnEpisodeBegin()
    {
        gameManager.ResetGame();
    }

    public override void OnActionReceived(ActionBuffers actionBuffers)
    {
        float distanceTargetToContainment = Vector3.Distance(targetObjects[currentTargetNumber].transform.localPosition, containmentRegion.localPosition);
        if (targetObjects[currentTargetNumber].GetComponent<TargetMovement_ControllerRL>().inContainmentArea)
        {
            // Reaching containment ends the episode with +1. The movement below is still applied
            // for this step.
            GetComponent<Herder_RLAgent>().AddReward(1.0f);
            GetComponent<Herder_RLAgent>().EndEpisode();
        }
        else
        {
            if (distanceTargetToContainment < currentTargetDistanceToContainment)
            {
                // Rewards only a shrinking distance compared with the last step. On the first step
                // the stored distance is 0, so this bonus cannot be given.
                AddReward(0.001f);
            }            
            // Step penalty; 1000 steps without progress add up to -0.33.
            AddReward(-0.00033f);
        }
        currentTargetDistanceToContainment = distanceTargetToContainment;


        var actions = actionBuffers.DiscreteActions;
        var forwardBack = actions[0];
        var leftRight = actions[1];
        var rotate = actions[2];
        Vector3 moveVector = Vector3.zero;

        //forward and back (w/s)
        if (forwardBack == 1)
        {
            moveVector = moveVector + transform.forward;
        }
        else if (forwardBack == 2)
        {
            moveVector = moveVector + (transform.forward * -1);
        }

        //Left and right (d/a)
        if (leftRight == 1)
        {
            // Branch 1: 1 moves left and 2 moves right. Heuristic maps A to 1 and D to 2.
            moveVector = moveVector + (transform.right * -1);

        }
        else if (leftRight == 2)
        {
            moveVector = moveVector + transform.right;
        }


        //rotation
        if (rotate == 0)
        {
            transform.Rotate(0f, 0f, 0f);
        }
        else if (rotate == 1)
        {
            // Branch 2: 1 turns +5° about y and 2 turns -5°; 0 leaves the facing as it is.
            transform.Rotate(0f, rotationAngle, 0f);
        }
        else if (rotate == 2)
        {
            transform.Rotate(0f, -rotationAngle, 0f);
        }
        transform.localPosition += moveVector * movementSpeed * Time.fixedDeltaTime;
    }

    public override void Heuristic(in ActionBuffers actionsOut)
    {
        var discreteActionsOut = actionsOut.DiscreteActions;
        discreteActionsOut[0] = 0;
        discreteActionsOut[1] = 0;
        //forward and back (w/s)
        if (Input.GetKey(KeyCode.W))
        {
            discreteActionsOut[0] = 1;

        }
        else if (Input.GetKey(KeyCode.S))
        {
            discreteActionsOut[0] = 2;
        }

        //Left and right (d/a)
        if (Input.GetKey(KeyCode.D))
        {
            discreteActionsOut[1] = 2;
            return;
        }
        else if (Input.GetKey(KeyCode.A))
        {
            discreteActionsOut[1] = 1;
        }
    }
}
