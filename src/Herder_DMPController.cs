/*
 * Steers a herder in the horizontal plane with a heading dynamic. Each physics step sums an
 * attraction to a goal point beyond the current target animal, repulsion from obstacles and herd
 * animals, and a term from the direction to the world origin. That sum turns the herder, which
 * then moves forward at a constant speed. Start collects the herd's rigidbodies and the direct
 * children of the obstacle parent, and clears the target. Other code sets the target through
 * currentTargetObject. The goal point is copied to headingGoal's transform every step.
 */
using UnityEngine;
using System;

public class Herder_DMPController : MonoBehaviour
{
    private Transform tr;
    private Rigidbody rb;

    private Transform homeLocation;
    public GameObject targetHerd;
    private Rigidbody[] targetObjects;

    [SerializeField]
    public Transform currentTargetObject;

    public GameObject Obstacles;

    [SerializeField]
    private Transform[] trObstacles;

    /// <summary>
    /// Distance moved along forward per second.
    /// </summary>
    public float movementSpeed = 1f;
    public float offSet = 2.5f;
    public float b = 3.25f;
    public float kg = 7.5f;
    public float c1 = 0.4f;
    public float c2 = 0.4f;
    public float ko = 198f;
    public float c3 = 6.5f;
    public float c3_obs = 6.5f;
    public float c3_obs_G = 0.1f;
    public float c4 = 0.1f;
    public float c4_obs = 0.8f;
    public float c4_obs_G = 0.1f;
    public float c5 = 0.8f;
    

    public float stopping_distance = 16.1704f;
    
    public bool active = true;

    public GameObject headingGoal;
    /// <summary>
    /// Keeps its last value when there is no target. The herder then steers at the previous goal,
    /// or at the world origin before any target has been set.
    /// </summary>
    private Vector3 gLoc;

    private float tgD; //target Distnace
    private float tRV; //target radial velocity
    /// <summary>
    /// Turning rate carried between steps; the damping term -b * aDx uses the previous step's
    /// value.
    /// </summary>
    private float aDx;

    // Start is called before the first frame update
    public void Start()
    {
        tr = GetComponent<Transform>();
        rb = GetComponent<Rigidbody>();
        currentTargetObject = null;
        targetObjects = targetHerd.GetComponentsInChildren<Rigidbody>();
        trObstacles = getChildren(Obstacles);
    }


    private void FixedUpdate()
    {
        if (active)
        {
            // Rigidbody motion is cleared every step, so only the scripted turn and forward move
            // change the pose.
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            if (currentTargetObject != null)
            {
                // The goal is pushed outward from the origin along the target's direction. A
                // target at (4,0,3) has magnitude 5, so offSet 2.5 gives (6,0,4.5).
                gLoc = currentTargetObject.position + currentTargetObject.position.normalized * offSet;
                headingGoal.transform.position = gLoc;
                
                // Finite difference of the target's distance from the origin. Going from 5 to 5.1
                // over a 0.02 s step gives 5 units per second. After a target change, the previous
                // tgD belongs to the old target.
                tRV = (currentTargetObject.position.magnitude - tgD) / Time.fixedDeltaTime;
                tgD = currentTargetObject.position.magnitude;
            }

            Vector3 head = gLoc - tr.position;
            float tAngle = Mathf.Deg2Rad * Vector3.SignedAngle(head, transform.forward, Vector3.up);

            float phiAngle = 0;
            Vector3 tPOS = Vector3.zero;
            float Hrot = 0f;

            for (int i = 0; i < trObstacles.Length; i++)
            {
                tPOS = trObstacles[i].position - tr.position;
                phiAngle = Mathf.Deg2Rad * Vector3.SignedAngle(tPOS, transform.forward, Vector3.up);
                // The weight falls with distance and with large angles. For ko 198, phi 0.1 rad,
                // c3_obs 6.5, distance 2 and c4_obs 0.8, the term is 198·0.1·e^-0.65·e^-1.6 ≈ 2.1.
                Hrot += ko * phiAngle * Mathf.Exp(-c3_obs * Mathf.Abs(phiAngle)) * Mathf.Exp(-c4_obs * tPOS.magnitude);
            }
            // Same form and sign as the obstacle terms, but aimed at the world origin and weighted
            // by c3_obs_G and c4_obs_G.
            tPOS = -tr.position;
            float G_angle = Mathf.Deg2Rad * Vector3.SignedAngle(tPOS, transform.forward, Vector3.up);
            Hrot += ko * G_angle * Mathf.Exp(-c3_obs_G * Mathf.Abs(G_angle)) * Mathf.Exp(-c4_obs_G * tPOS.magnitude);
            
            // switching_function reads currentTargetObject, so the animals repel only while a
            // target is set.
            if (targetObjects.Length != 0 && currentTargetObject != null)
            {
                {
                    for (int i = 0; i < targetObjects.Length; i++)
                    {
                        tPOS = targetObjects[i].position - tr.position;
                        phiAngle = Mathf.Deg2Rad * Vector3.SignedAngle(tPOS, transform.forward, Vector3.up);
                        Hrot += ko * phiAngle * Mathf.Exp(-c3 * Mathf.Abs(phiAngle)) * Mathf.Exp(-c4 * tPOS.magnitude) * switching_function();
                    }
                }
            }

            // The goal term has the opposite sign to the Hrot terms, so it turns forward toward
            // the goal while they turn away. Its gain falls from kg·(1 + c2) at zero distance to
            // kg·c2 far away.
            aDx = (-b * aDx - (kg) * tAngle * (Mathf.Exp(-c1*head.magnitude) + c2) + Hrot);
            // Inside FixedUpdate, Time.deltaTime equals the fixed step, so this turns the rate
            // into this step's turn in radians.
            aDx = aDx * Time.deltaTime;
            transform.Rotate(Vector3.up * (aDx * Mathf.Rad2Deg));

            transform.localPosition += transform.forward * movementSpeed * Time.fixedDeltaTime;
        
        }
              
    }

    /// <summary>
    /// Only active direct children are taken (GetComponentsInChildren skips inactive ones), and the
    /// array is cut to the number found.
    /// </summary>
    private Transform[] getChildren(GameObject parent)
    {
        Transform[] trParentsChildren = parent.GetComponentsInChildren<Transform>();
        Transform[] trChildren = new Transform[parent.transform.childCount];

        int count = 0;
        foreach (Transform t in trParentsChildren)
        {
            if (t.parent == parent.transform)
            {
                trChildren[count] = t;
                count++;
            }
        }
        Array.Resize(ref trChildren, count);
        
        return trChildren;

    }

    /// <summary>
    /// Step function: 1 for any positive x, and 0 for zero or negative x.
    /// </summary>
    internal static float heaviside(float x)
    {
        if (x > 0.0f) return 1.0f;
        else return 0.0f;
    }

    float sigmoid(float x)
    {
        return 1 / (1 + Mathf.Exp(-x));
    }
    float switching_function()
    {
        // Angle in degrees between the target's and the herder's position vectors, seen from the
        // origin. At 0° the result is 1 - sigmoid(5) ≈ 0.007, and at 10° it is 1 - sigmoid(-5) ≈
        // 0.993. Animal repulsion is therefore nearly off while the herder is lined up behind the
        // target.
        float tgtAngle = Vector3.SignedAngle(currentTargetObject.position, tr.position, Vector3.up);
        float sigmoidV = 5.0f;
        return 1.0f - sigmoid(sigmoidV - Mathf.Abs(tgtAngle));
    }
}
