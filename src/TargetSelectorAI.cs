/*
 * An ML-Agents agent that sets the herder's target animal. Its observations are the local x and z
 * of the herder and of the containment region. Each action adds a reward based on every animal's
 * distance to the region, then picks an animal by its rank in nearness to the herder. Whenever no
 * target is held, such as after an episode begins or once the current target is contained,
 * FixedUpdate fills in the farthest uncontained animal.
 */
using UnityEngine;
using Unity.MLAgents;
using Unity.MLAgents.Sensors;
using Unity.MLAgents.Actuators;

public class TargetSelectorAI : Agent
{
    public Transform containmentRegion;
    public GameObject targetHerd;

    [SerializeField] Rigidbody[] targetObjects;
    int[] targetorder;
    int currentTargetNumber;

    Herder_DMPController dmpController;
    // Start is called before the first frame update
    void Start()
    {
        currentTargetNumber = -1;
        targetObjects = targetHerd.GetComponentsInChildren<Rigidbody>();
        dmpController = GetComponent<Herder_DMPController>();

    }

    public override void OnEpisodeBegin()
    {
        // Resetting lets FixedUpdate choose the farthest uncontained animal until an action sets
        // one.
        currentTargetNumber = -1;
    }

    public override void CollectObservations(VectorSensor sensor)
    {
            sensor.AddObservation(dmpController.transform.localPosition.x);
            sensor.AddObservation(dmpController.transform.localPosition.z);
            
            sensor.AddObservation(containmentRegion.localPosition.x);
            sensor.AddObservation(containmentRegion.localPosition.z);
    }

    public override void OnActionReceived(ActionBuffers actionBuffers)
    {
        // Each animal within 3 units of the region adds 0.01, and any other subtracts 0.01 per
        // unit of distance: one animal at 2 and one at 10 give 0.01 − 0.1 = −0.09.
        float reward = 0;
        for (int i = 0; i < targetObjects.Length; i++)
        {
           if(Vector3.Distance(targetObjects[i].transform.localPosition, containmentRegion.localPosition)<= 3)
            {
               reward += 0.01f;
            }else
            {
               reward += -0.01f * Vector3.Distance(targetObjects[i].transform.localPosition, containmentRegion.localPosition);
            }
            

        }




        
        AddReward(reward);

        var action = actionBuffers.DiscreteActions;
        targetorder = GetTargetOrder();

        // The discrete action is a rank, with 0 meaning the animal nearest the herder, so the
        // action branch must offer no more values than there are animals.
        currentTargetNumber = targetorder[Mathf.FloorToInt(action[0])];
        if (currentTargetNumber > -1)
        {
            dmpController.currentTargetObject = targetObjects[currentTargetNumber].transform;
        }
        else dmpController.currentTargetObject = null;
    }

    int[] GetTargetOrder()
    {
        // One index per animal, so the sort pairs keys and indices whatever the herd size.
        int[] order = new int[targetObjects.Length];
        for (int i = 0; i < order.Length; i++) order[i] = i;
        // Array.Sort reorders the indices along with their distances in ascending order: distances
        // 5, 2, 9 give order 1, 0, 2.
        System.Array.Sort(GetTargetDistances(), order);

        return order;
    }

    float[] GetTargetDistances()
    {
        float[] targetDistances = new float[targetObjects.Length];

        
        for (int i = 0; i < targetObjects.Length; i++)
        {

            // Local positions are compared, so these are true distances only when the animals and
            // the herder share a parent frame.
            targetDistances[i] = Vector3.Distance(targetObjects[i].transform.localPosition, dmpController.transform.localPosition);

        }
        return targetDistances;
    }

    void FixedUpdate()
    {
        if (currentTargetNumber == -1)
        {
            float currentDistance = 0;
            for (int i = 0; i < targetObjects.Length; i++)
            {
                if (targetObjects[i].GetComponent<TargetMovement_Controller>().inContainmentArea == false)
                {
                    Vector3 difference = targetObjects[i].transform.position - containmentRegion.position;
                    if (difference.magnitude > currentDistance)
                    {
                        currentTargetNumber = i;
                        currentDistance = difference.magnitude;
                    }
                }

            }
            if (currentTargetNumber > -1)
            {
                dmpController.currentTargetObject = targetObjects[currentTargetNumber].transform;
            }
            else dmpController.currentTargetObject = null;
        }
        else
        {
            if (targetObjects[currentTargetNumber].GetComponent<TargetMovement_Controller>().inContainmentArea == true)
            {
                currentTargetNumber = -1;
                dmpController.currentTargetObject = null;
            }
        }

    }



}
