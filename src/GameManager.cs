/*
 * Sets up a herding scene. On start it picks which camera renders, gathers the herd's rigidbodies
 * and the obstacle parent's direct children, then scatters the herd at random. Each physics step
 * reapplies the camera choice.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public Transform herderAgent;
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

        trObstacles = getChildren(Obstacles);

        ResetGame();
    }

    private void FixedUpdate()
    {        

        // Checked again every physics step, so changing birdsEyeView while the game runs switches
        // the camera within one step.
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
            // Integer arguments make Random.Range return ints, so x is a whole number from -25 to
            // 24 and z from -15 to 14; the current y is kept.
            targetObjects[i].position = new Vector3(Random.Range(-25, 25), targetObjects[i].position.y, Random.Range(-15, 15));
        }
    }

    Transform[] getChildren(GameObject parent)
    {
        Transform[] tParent = parent.GetComponentsInChildren<Transform>();
        Transform[] tChild = new Transform[parent.transform.childCount];

        int n = 0;
        foreach (Transform child in tParent)
        {
            // GetComponentsInChildren also returns the parent itself and deeper descendants, and
            // this test keeps only direct children; for example, two children and one grandchild
            // give four transforms found and two kept.
            if (child.parent == parent.transform)
            {
                tChild[n] = child;
                n++;
            }
        }

        return tChild;
    }

}
