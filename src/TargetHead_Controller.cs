/*
 * Keeps a head object just above its body and slowly turns it to face the direction the body's
 * rigidbody is moving.
 */
using UnityEngine;

public class TargetHead_Controller : MonoBehaviour
{
    public GameObject Body;

    public float headOffSet = 0.01f;
    public float rotationSpeed = 2.0f;

    void Update()
    {
        Vector3 _temp = Body.transform.position;
        _temp.y = _temp.y + headOffSet;
        transform.position = _temp;

        Vector3 movement = Body.GetComponent<Rigidbody>().velocity;
        // A zero velocity is skipped, so a still body leaves the head facing its last direction.
        if(movement != Vector3.zero)
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation (movement), Time.deltaTime * rotationSpeed);

    }
}
