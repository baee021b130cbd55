/*
 * Drives one herded animal's rigidbody. Each physics step while active, it adds a push away from
 * the herder, measured from local positions with height ignored, to the wall push left by the
 * latest wall collision. It clamps the sum to maxRepellForce and applies it scaled by targetSpeed
 * and fixedDeltaTime. Inactive animals are stopped every step. Trigger callbacks keep
 * inContainmentArea and a targetContained latch, which turns on once the animal slows below 0.1
 * inside the area.
 */
using UnityEngine;

public class TargetMovement_ControllerRL : MonoBehaviour
{



    [SerializeField] GameObject herder;

    public float maxMotionForce = 10f;
    public float maxRepellForce = 30f;
    public float targetSpeed = 1f;
    public float repulsionFactor = 20f;
    public float repulsionDistance = 8f;
    public float fence_repulsion = 10f;

    Vector3 movementForce, fenceRepulsiveForce;

    public bool active, inContainmentArea, targetContained;

    // Start is called before the first frame update
    void Start()
    {
        active = false;
        inContainmentArea = false;
    }

    void FixedUpdate()
    {
        if (active)
        {
            movementForce = fenceRepulsiveForce;

            //Repell from herder:
            Vector3 displacementFromHerder = transform.localPosition - herder.transform.localPosition;
            displacementFromHerder.y = 0;
            Vector3 repulsiveVector = Vector3.zero;

            if (displacementFromHerder.magnitude < repulsionDistance)
            {
                // With repulsionDistance 8 and a gap of 4 the push has length 2, and
                // repulsionFactor 20 makes it 40, above the 30 cap applied in AddForce.
                repulsiveVector += displacementFromHerder.normalized * (repulsionDistance / displacementFromHerder.magnitude);
                movementForce = movementForce + repulsiveVector * repulsionFactor;
            }
            AddForce(maxRepellForce);
            fenceRepulsiveForce = Vector3.zero;
            movementForce = Vector3.zero;
        }
        else
        {
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        }
    }

    Vector3 RandomMotion()
    {
        return new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f);
    }

    void AddForce(float maxForce)
    {
        Vector3 VectorForce = Vector3.ClampMagnitude(movementForce.magnitude * movementForce.normalized, maxForce);

        GetComponent<Rigidbody>().AddForce(VectorForce * targetSpeed * Time.fixedDeltaTime);
    }

    private void OnCollisionStay(Collision col)
    {
        if (col.gameObject.tag == "Wall")
        {
            //Repell from fence:
            Vector3 repulsiveVector = Vector3.zero;
            foreach (ContactPoint contact in col.contacts)
            {
                repulsiveVector += contact.normal;
            }
            // Averaging the contact normals yields one direction away from the wall; its length is
            // then set to fence_repulsion.
            repulsiveVector /= col.contacts.Length;
            repulsiveVector = repulsiveVector.normalized * fence_repulsion;
            repulsiveVector.y = 0;
            fenceRepulsiveForce = repulsiveVector;

        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "ContainmentArea")
        {
            inContainmentArea = true;
        }
    }
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.tag == "ContainmentArea")
        {
            inContainmentArea = true;

            if (GetComponent<Rigidbody>().velocity.magnitude < 0.1 && !targetContained)
            {
                targetContained = true;
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "ContainmentArea")
        {
            inContainmentArea = false;
            // Leaving the area resets the latch, so re-entering and settling sets it again.
            targetContained = false;
        }


    }


}
