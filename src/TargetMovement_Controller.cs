/*
 * Moves one herded animal's rigidbody while it is active. Each physics step it adds a push away
 * from the herder, applied only when the herder is nearer than repulsionDistance, to the wall push
 * stored by the latest collision callback. It then clamps the sum, applies it and clears both
 * values. While inactive, the body is held still. Trigger callbacks track whether the animal is in
 * the containment area, and once it settles there they report it once to the game manager that
 * runSimulataion selects.
 */
using UnityEngine;

public class TargetMovement_Controller: MonoBehaviour
{

    [SerializeField]
    GameObject herder;
    public float maxMotionForce = 10f;
    public float maxRepellForce = 30f;
    public float targetSpeed = 1f;
    public float repulsionFactor = 20f;
    public float repulsionDistance = 10f;
    public float fence_repulsion = 0.4f;
    
    public Vector3 initPos;
    Vector3 movementForce, fenceRepulsiveForce;
    
    public bool active, inContainmentArea, targetContained;

    public bool runSimulataion;
    public GameObject gameManager;

    // Start is called before the first frame update
    void Start()
    {
        active = false;
        inContainmentArea = false;

        initPos = transform.position;
        // Keeps the start x and z but sets y to half the object's world-space height.
        initPos = new Vector3(initPos.x, transform.lossyScale.y / 2, initPos.z);
    }

    void FixedUpdate()
    {
        if (active)
        {
            // Unity runs collision callbacks after the physics step, so a wall push set there is
            // used in the next FixedUpdate and then cleared below.
            movementForce = fenceRepulsiveForce;

            //Repell from herder:
            Vector3 displacementFromHerder = transform.position - herder.transform.position;
            displacementFromHerder.y = 0;
            Vector3 repulsiveVector = Vector3.zero;

            if (displacementFromHerder.magnitude < repulsionDistance)
            {
                // The push grows as the herder nears: with repulsionDistance 10 and a gap of 5 the
                // vector has length 2, and repulsionFactor 20 makes it 40.
                repulsiveVector += displacementFromHerder.normalized * (repulsionDistance / displacementFromHerder.magnitude);
                movementForce = movementForce + repulsiveVector * repulsionFactor;
            }
            AddForce(maxRepellForce);
            fenceRepulsiveForce = Vector3.zero;
            movementForce = Vector3.zero;
        }
        else
        {
            // Zeroing both velocities every step keeps an inactive animal from drifting.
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
        // For a nonzero force this is the force itself, clamped to maxForce, so 40 becomes 30;
        // with targetSpeed 1 and a 0.02 timestep the applied force is 0.6.
        Vector3 VectorForce = Vector3.ClampMagnitude(movementForce.magnitude * movementForce.normalized, maxForce);

        GetComponent<Rigidbody>().AddForce(VectorForce * targetSpeed * Time.fixedDeltaTime);
    }

    private void OnCollisionStay(Collision col)
    {
        if (col.gameObject.tag == "Wall")
        {
            Debug.Log("Wall Collision");

            //Repell from fence:
            Vector3 repulsiveVector = Vector3.zero;
            foreach (ContactPoint contact in col.contacts)
            {
                repulsiveVector += contact.normal;
            }
            repulsiveVector /= col.contacts.Length;
            // The averaged contact normals give one direction out of the wall, whose length is
            // then set to fence_repulsion.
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

            // The targetContained latch means the manager is told only once per stay;
            // OnTriggerExit clears it.
            if (GetComponent<Rigidbody>().velocity.magnitude < 0.1 && !targetContained)
            {
                targetContained = true;
                if (!runSimulataion)
                {
                    gameManager.GetComponent<GameManager_ExpOne>().StopTrial();
                    
                }else
                gameManager.GetComponent<GameManager_Simulation>().HerdContainedCheck();
            }
        }
    }
    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag == "ContainmentArea")
        {
            inContainmentArea = false;
            targetContained = false;
        }
    }


}
