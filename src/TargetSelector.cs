/*
 * Chooses which animal the herder's Herder_DMPController chases. When no target is held, it picks
 * the uncontained animal farthest from containmentRegion and hands over that animal's transform,
 * or null if every animal is contained. It keeps that target until the animal enters the
 * containment area.
 */
using UnityEngine;

public class TargetSelector : MonoBehaviour
{
    public Transform containmentRegion;
    public GameObject targetHerd;

    [SerializeField] Rigidbody[] targetObjects;
    [SerializeField] int currentTargetNumber;

    Herder_DMPController dmpController;

    // Start is called before the first frame update
    void Start()
    {
        currentTargetNumber = -1;
        targetObjects = targetHerd.GetComponentsInChildren<Rigidbody>();
        dmpController = GetComponent<Herder_DMPController>();
    }

    void FixedUpdate()
    {
        if (currentTargetNumber == -1)
        {
            // Starting at 0 means an animal exactly at the region centre is never picked; with
            // distances 4 and 7, the animal at 7 wins.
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
            }else dmpController.currentTargetObject = null;
        }
        else
        {
            if (targetObjects[currentTargetNumber].GetComponent<TargetMovement_Controller>().inContainmentArea == true)
            {
                // Clearing the index makes the next physics step pick a target afresh.
                currentTargetNumber = -1;
                dmpController.currentTargetObject = null;
            }
        }

    }
}
