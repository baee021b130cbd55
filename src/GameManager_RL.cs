/*
 * Sets up a reinforcement-learning herding scene. On start it picks the camera, gathers the herd's
 * rigidbodies and places each one outside the containment area with its RL movement controller
 * switched on. Each physics step reapplies the camera choice.
 */
using UnityEngine;

public class GameManager_RL : MonoBehaviour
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
        ResetGame();
    }

    private void FixedUpdate()
    {        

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

    public void ResetGame()
    {
        for (int i = 0; i < targetObjects.Length; i++)
        {
            // Sets the local position through the transform, so the drawn point is relative to
            // each target's parent.
            targetObjects[i].transform.localPosition = 
                PositionOutsideContainmentArea(containmentArea, targetObjects[i].transform);
            
                targetObjects[i].gameObject.GetComponent<TargetMovement_ControllerRL>().active = true;
        }
    }

    public Vector3 PositionOutsideContainmentArea(Transform containment_area, Transform target)
    {
        Vector3 position = new Vector3(Random.Range(-15, 15), target.localPosition.y, Random.Range(-15, 15));
        // Redraws while the point lies within the area's local scale on both x and z; for example,
        // with a scale of 3 on both, (2, y, -1) is redrawn but (5, y, -1) is kept. The test
        // measures from the origin, not from the area's position.
        while (Mathf.Abs(position.x) < containment_area.localScale.x && Mathf.Abs(position.z) < containment_area.localScale.z)
        {
            position = new Vector3(Random.Range(-15, 15), target.localPosition.y, Random.Range(-15, 15));
        }

        return position;
    }

    /// <summary>
    /// Returns the direct children of parent in hierarchy order, in an array sized by childCount.
    /// </summary>
    Transform[] GetChildren(GameObject parent)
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
