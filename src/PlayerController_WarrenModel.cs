/*
 * Steers a player toward a fixed target while avoiding the direct children of an obstacle parent.
 * It uses the same heading dynamic as Herder_DMPController, without herd terms or an origin term.
 * Every physics step clears Rigidbody motion, sums the goal attraction and the obstacle repulsion
 * into a turn, and then moves forward at a constant speed. Start must run before FixedUpdate,
 * because it caches the transform, the rigidbody and the obstacles.
 */
using UnityEngine;
using System;

public class PlayerController_WarrenModel : MonoBehaviour
{
    private Transform tr;
    private Rigidbody rb;

    public Transform targetObject;
    public GameObject Obstacles;

    [SerializeField]
    private Transform[] trObstacles;

    public float movementSpeed = 1.0f;
    public float b = 3.25f;
    public float kg = 7.5f;
    public float c1 = 0.4f;
    public float c2 = 0.4f;
    public float ko = 198f;
    public float c3 = 6.5f;
    public float c4 = 0.8f;

    private float aDx;
    // Start is called before the first frame update
    public void Start()
    {
        tr = GetComponent<Transform>();
        rb = GetComponent<Rigidbody>();
        trObstacles = getChildren(Obstacles);
    }

    void FixedUpdate()
    {
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

        // The goal gain falls with distance as kg·(e^(-c1·d) + c2).
        Vector3 head = targetObject.position - tr.position;
        float tAngle = Mathf.Deg2Rad * Vector3.SignedAngle(head, transform.forward, Vector3.up);

        float Hrot = 0f;
        float phiAngle = 0;
        Vector3 tPOS = Vector3.zero;

        
        for (int i = 0; i < trObstacles.Length; i++)
        {
            tPOS = trObstacles[i].position - tr.position;
            phiAngle = Mathf.Deg2Rad * Vector3.SignedAngle(tPOS, transform.forward, Vector3.up);
            // Same sign as Hrot, which opposes the goal term, so obstacles turn the player away.
            Hrot += ko * phiAngle * Mathf.Exp(-c3 * Mathf.Abs(phiAngle)) * Mathf.Exp(-c4 * tPOS.magnitude);
        }

        aDx = (-b * aDx - (kg) * tAngle * (Mathf.Exp(-c1*head.magnitude) + c2) + Hrot);
        // The stored value becomes this step's turn in radians. For b 3.25, kg 7.5, aDx 0, a 0.5
        // rad error, distance 5 and c1 = c2 = 0.4, this gives -7.5·0.5·(e^-2 + 0.4)·0.02 ≈ -0.04
        // rad, about -2.3°.
        aDx = aDx * Time.fixedDeltaTime;
        transform.Rotate(Vector3.up * (aDx * Mathf.Rad2Deg));

        transform.localPosition += transform.forward * movementSpeed * Time.fixedDeltaTime;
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
}
