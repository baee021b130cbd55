/*
 * Manages a herd of animal rigidbodies found under one parent object. It can hide and show them,
 * scatter or move them at random, find their centre, and check whether they are gathered. Awake
 * collects the child Rigidbodies once, and every later method uses that same array, so an animal
 * number is a position in it. Each animal's TargetMovement_Controller.active flag is the shared
 * state: hiding clears it, showing sets it, and the centre, the active count and the target check
 * read it. Hidden animals are parked at y = 100 with gravity off and their velocities zeroed.
 * Showing them returns them to their initial height.
 */
using UnityEngine;
using System;
using UnityEngine.EventSystems;
using static UnityEngine.GraphicsBuffer;
using UnityEngine.UIElements;

public class Herd_Functions : MonoBehaviour
{


    public GameObject herd;
    /// <summary>
    /// Filled in Awake from the Rigidbodies under herd, in hierarchy order. The index into this
    /// array is the animal number used by DisplayAnimal and the Move methods.
    /// </summary>
    [SerializeField]
    private Rigidbody[] animals;
    private int num_animals;

    /// <summary>
    /// Layer masks for OverlapSphere. Bit 9 selects animal colliders and bit 11 fence colliders;
    /// for example, 1 &lt;&lt; 9 is 512.
    /// </summary>
    private int animal_layer = 1 << 9;
    private int fence_layer = 1 << 11;

    private static Vector3 herd_COM;

    void Awake()
    {

        animals = herd.GetComponentsInChildren<Rigidbody>();
        // Counted once here, so it stays the same when animals are hidden. NumberOfActiveAnimals
        // gives the live count.
        num_animals = herd.GetComponentsInChildren<Rigidbody>().Length;
        herd_COM = Vector3.zero;
    }



    //returns the number of animals in the herd
    public int NumberOfAnimals()
    {
        return num_animals;
    }

    //returns the number of animals active in the scene. Should be used to track in-game completion
    public int NumberOfActiveAnimals()
    {
        int anim_num = 0;
        foreach (Rigidbody a in animals)
        {
            // Each animal needs a TargetMovement_Controller. Its active flag is the one the
            // Display and SetRandom methods toggle.
            if(a.GetComponent<TargetMovement_Controller>().active)
            anim_num++;
        }
        return anim_num;
    }

    //shows or hides all animals in the scene
    public void DisplayAllAnimals(bool display)
    {       
        if (display)
        {
            foreach (Rigidbody a in animals)
            {
                Vector3 origPos = a.gameObject.GetComponent<TargetMovement_Controller>().initPos;
                // Only the height is restored from initPos. x and z stay where the animal already
                // is, including any position it was given while hidden.
                a.transform.position = new Vector3(a.transform.position.x, origPos.y, a.transform.position.z);
                a.GetComponent<Rigidbody>().useGravity = true;
                a.GetComponent<TargetMovement_Controller>().active = true;
            }
        }
        else
        {
            foreach (Rigidbody a in animals)
            {
                Vector3 origPos = a.gameObject.GetComponent<TargetMovement_Controller>().initPos;
                // Hiding lifts the animal to y = 100 and clears its velocities and gravity so it
                // stays there.
                a.transform.position = new Vector3(a.transform.position.x, 100, a.transform.position.z);
                a.velocity = Vector3.zero;
                a.angularVelocity = Vector3.zero;

                a.GetComponent<Rigidbody>().useGravity = false;
                a.GetComponent<TargetMovement_Controller>().active = false;
            }
        
        
        }
        
    }

     
    public void DisplayAnimal(int animalNumber, bool display)
    {
        // An index at or past the array length does nothing.
        if (animalNumber < animals.Length)
        {
            Rigidbody a = animals[animalNumber];
            if (display)
            {
                Vector3 origPos = a.gameObject.GetComponent<TargetMovement_Controller>().initPos;
                a.transform.position = new Vector3(a.transform.position.x, origPos.y, a.transform.position.z);
                a.GetComponent<Rigidbody>().useGravity = true;
                a.GetComponent<TargetMovement_Controller>().active = true;
            }
            else
            {
                Vector3 origPos = a.gameObject.GetComponent<TargetMovement_Controller>().initPos;
                a.transform.position = new Vector3(a.transform.position.x, 100, a.transform.position.z);
                a.velocity = Vector3.zero;
                a.angularVelocity = Vector3.zero;

                a.GetComponent<Rigidbody>().useGravity = false;
                a.GetComponent<TargetMovement_Controller>().active = false;
            }
        }
    }

    /*
    function sets random positions for each animal in the correlated x & z position
     */
    public void SetRandomAnimalPositions(Vector3 minPosition, Vector3 maxPosition, float minInteranimalDistance)
    {
        UnityEngine.Random.Range(-1, 2);
        foreach (Rigidbody a in animals)
        {
            Boolean posIsUnassigned = true;
            while (posIsUnassigned)
            {
                // Draws x and z uniformly inside the box and keeps the animal's current height. It
                // retries until no animal-layer collider lies within minInteranimalDistance of the
                // point.
                Vector3 rPos = new Vector3(UnityEngine.Random.Range(minPosition.x, maxPosition.x), a.transform.position.y, UnityEngine.Random.Range(minPosition.z, maxPosition.z));
                Collider[] candidateCollisions = Physics.OverlapSphere(rPos, minInteranimalDistance, animal_layer);
                
                if (candidateCollisions.Length == 0)
                {
                    a.velocity = Vector3.zero;
                    a.angularVelocity = Vector3.zero;
                    a.transform.position = rPos;
                    // Moves the collider now, so the next animal's overlap check sees it here.
                    Physics.SyncTransforms();
                    // Placed animals are left inactive with gravity off. They stay out of
                    // GetHerdCOM and the active count until they are shown again.
                    a.GetComponent<Rigidbody>().useGravity = false;
                    a.GetComponent<TargetMovement_Controller>().active = false;
                    posIsUnassigned = false;
                }
            }

        }

    }

    /// <summary>
    /// Mean position over active animals only. For example, active animals at x = 1 and x = 3 give
    /// x = 2. With no active animals, the float division gives NaN components.
    /// </summary>
    public Vector3 GetHerdCOM()
    {
        Vector3 _com = Vector3.zero;
        int num_active = 0;
        foreach (Rigidbody a in animals)
        {
            if (a.GetComponent<TargetMovement_Controller>().active)
            {
                Vector3 _animalPosition = a.GetComponent<Transform>().position;
                _com = new Vector3(_com.x + _animalPosition.x, _com.y + _animalPosition.y, _com.z + _animalPosition.z);
                num_active++;
            }
        }
        _com = _com / num_active;
        return _com;
    }

        
    public bool HerdCollected_InCom(float com_radius)
    {
        Vector3 _com = GetHerdCOM();
        Collider[] animalsInCOM = Physics.OverlapSphere(_com, com_radius, animal_layer);
        Collider[] fencesInCOM = Physics.OverlapSphere(_com, com_radius, fence_layer);
        // Compares against num_animals, the whole herd counted in Awake. OverlapSphere returns
        // colliders, not animals. For example, with 5 animals, 5 colliders found and no fence
        // collider in the sphere, the herd counts as collected.
        bool allAnimalsInCOM = (num_animals == animalsInCOM.Length);
        bool collected = false;
        if (allAnimalsInCOM && (fencesInCOM.Length == 0))
        {
            collected = true;
        }

        return collected;      
    }

    public bool HerdCollected_InTarget(GameObject target)
    {
        bool collected = false;
        int num_active_animals = NumberOfActiveAnimals();

        if (num_active_animals > 0)
        {
            // The radius is half the target's world x scale; a scale of 4 gives a radius of 2.
            // Every active animal's collider must fall inside the sphere. With no active animals
            // the result stays false.
            Collider[] animalsInCOM = Physics.OverlapSphere(target.transform.position, (target.transform.lossyScale.x/2), animal_layer);

            collected = (num_active_animals == animalsInCOM.Length);
        }
     

        return collected;
    }

    public void MoveRandomAnimal(float min_seperation, float max_seperation)
    {
        Vector3 _com = GetHerdCOM();
        // The integer overload excludes its upper bound, so the index runs from 0 to Length - 1.
        // The animal may be active or hidden.
        int randomIndex = UnityEngine.Random.Range(0, animals.Length);
        Rigidbody animal_N1 = animals[randomIndex];

        Vector3 rPos = Vector3.zero;
        
        bool posUnassigned = true;
        while (posUnassigned)
        {
            float random_distance = UnityEngine.Random.Range(min_seperation, max_seperation);
            float randomOri = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
            // Polar sample around the centre of the active animals. For a distance of 0.5 and an
            // angle of 0, the point is (com.x + 0.5, com.z).
            rPos = new Vector3(random_distance * Mathf.Cos(randomOri) + _com.x,
                                                                animal_N1.transform.position.y,
                                                                random_distance * Mathf.Sin(randomOri) + _com.z);


            // A point is accepted only if |x| < 0.7 and |z| < 0.35, measured from the world
            // origin. Otherwise a new distance and angle are drawn, with no limit on the number of
            // tries.
            if ((Mathf.Abs(rPos.x) < (0.35f*2)) && (Mathf.Abs(rPos.z) < (0.35f)))
            {
                posUnassigned = false;
            }
            
        }

        
        // Velocities are cleared before the teleport so the animal does not carry its earlier
        // motion to the new spot.
        animal_N1.velocity = Vector3.zero;
        animal_N1.angularVelocity = Vector3.zero;
        animal_N1.transform.position = rPos;
    }
    public void MoveAnimalToRandomLocation(int animalNumber, Vector3 maxPosition, float min_seperation, float max_seperation)
    {
        Vector3 _com = GetHerdCOM();
        Rigidbody animal_N1 = animals[animalNumber];
        Vector3 rPos = Vector3.zero;
        bool posUnassigned = true;
        while (posUnassigned)
        {
            float random_distance = UnityEngine.Random.Range(min_seperation, max_seperation);
            float randomOri = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
            rPos = new Vector3(random_distance * Mathf.Cos(randomOri) + _com.x,
                                                                animal_N1.transform.position.y,
                                                                random_distance * Mathf.Sin(randomOri) + _com.z);
            // Same sampling as MoveRandomAnimal, but the accepted box is |x| < maxPosition.x and
            // |z| < maxPosition.z.
            if ((Mathf.Abs(rPos.x) < maxPosition.x) && (Mathf.Abs(rPos.z) < maxPosition.z))
            {
                posUnassigned = false;
            }

        }

        animal_N1.velocity = Vector3.zero;
        animal_N1.angularVelocity = Vector3.zero;
        animal_N1.transform.position = rPos;
    }

    public void MoveAnimalToLocation(int animalNumber, Vector3 location)
    {
        Rigidbody animal_N1 = animals[animalNumber];
        Vector3 rPos = location;
        // Only x and z come from location; the animal keeps its current height.
        rPos.y = animal_N1.transform.position.y;
        animal_N1.velocity = Vector3.zero;
        animal_N1.angularVelocity = Vector3.zero;
        animal_N1.transform.position = rPos;
    }
}
