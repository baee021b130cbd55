/*
 * Tracks which animal should be herded next. With no target held, it records the index of the
 * uncontained animal farthest from containmentRegion. It keeps that index until the animal's
 * TargetMovement_ControllerRL reports it inside the containment area, then clears it to -1 for a
 * fresh pick.
 */
using UnityEngine;

public class TargetSelectorRL : MonoBehaviour
{
    public Transform containmentRegion;
    public GameObject targetHerd;

    [SerializeField] Rigidbody[] targetObjects;
    int currentTargetNumber;

    Herder_RLAgent herderController;

    // Start is called before the first frame update
    void Start()
    {
        currentTargetNumber = -1;
        targetObjects = targetHerd.GetComponentsInChildren<Rigidbody>();
        herderController = GetComponent<Herder_RLAgent>();
    }

    void FixedUpdate()
    {
        if (currentTargetNumber == -1)
        {
            // Starting at 0, ties go to the lower index, and an animal exactly at the region
            // centre is never chosen.
            float currentDistance = 0;
            for (int i = 0; i < targetObjects.Length; i++)
            {
                if (targetObjects[i].GetComponent<TargetMovement_ControllerRL>().inContainmentArea == false)
                {
                    Vector3 difference = targetObjects[i].transform.position - containmentRegion.position;
                    if (difference.magnitude > currentDistance)
                    {
                        currentTargetNumber = i;
                        currentDistance = difference.magnitude;
                    }
                }

            }
        }
        else
        {
            if (targetObjects[currentTargetNumber].GetComponent<TargetMovement_ControllerRL>().inContainmentArea == true)
            {
                currentTargetNumber = -1;
            }
        }

    }
}
