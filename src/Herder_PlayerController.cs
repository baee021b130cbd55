/*
 * Moves the player from keyboard and mouse input, but only after other code sets active. Mouse X
 * turns the player and W/S/A/D move it relative to its facing.
 */
using UnityEngine;

public class Herder_PlayerController : MonoBehaviour
{
    public float movementSpeed = 5.0f;
    private float rotationSpeed = 1.0f;

    public bool active = false;

    public Camera playerCamera;

    // Start is called before the first frame update
    void Start()
    {
        active = false;
    }

    // Update is called once per frame
    void Update()
    {
        
        
        if (active)
        {

            // Re-applied every active frame, so the cursor stays hidden and locked while the
            // player is controlled.
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;

            // Rigidbody velocities are cleared so that only the scripted movement shifts the
            // player.
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

            //rotate player left, right (mouse X/Horiztonal)
            transform.Rotate(0f, Input.GetAxis("Mouse X") * rotationSpeed, 0);

            Vector3 moveVector = Vector3.zero;

            //forward and back (w/s)
            if (Input.GetKey(KeyCode.W))
            {
                // W wins over S and D wins over A. Diagonals are not normalised, so W plus D moves
                // at about 1.41 times movementSpeed.
                moveVector = moveVector + transform.forward;
            }
            else if (Input.GetKey(KeyCode.S))
            {
                moveVector = moveVector + (transform.forward * -1);
            }

            //Left and right (d/a)
            if (Input.GetKey(KeyCode.D))
            {
                moveVector = moveVector + transform.right;

            }
            else if (Input.GetKey(KeyCode.A))
            {
                moveVector = moveVector + (transform.right * -1);
            }

            transform.localPosition += moveVector * movementSpeed * Time.deltaTime;
        }
    }
}
