/*
 * Turns the player with the Horizontal axis and drives it forward while Space or Fire1 is held.
 * Driving is only possible once newtrial is set by a press.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public float movementSpeed = 10.0f;
    public float rotationSpeed = 50.0f;

    public bool newtrial;
    // Update is called once per frame
    void Update()
    {
        GetComponent<Rigidbody>().velocity = Vector3.zero;
        GetComponent<Rigidbody>().angularVelocity = Vector3.zero;

        // rotationSpeed is in degrees per second; a full axis at 50 turns 1° in 0.02 s.
        float rotation = Input.GetAxis("Horizontal") * rotationSpeed * Time.deltaTime;
        transform.Rotate(Vector3.up * rotation);

        float move = 0.0f;
        
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetButtonDown("Fire1"))
        {
            // Set on the first press and not cleared anywhere in this class.
            newtrial = true;
        }

        if ((Input.GetKey(KeyCode.Space) || Input.GetButton("Fire1")) && newtrial)
        {
            move = 1.0f;
        }

        Vector3 moveVector = transform.forward * move * movementSpeed * Time.deltaTime;
        transform.localPosition += moveVector;
    }   


    
}
