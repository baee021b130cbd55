/*
 * Saves the object's local position into the public defaultPosition field at Awake, before any
 * Start runs.
 */
using UnityEngine;

public class TargetObject : MonoBehaviour
{
    public Vector3 defaultPosition;

    public GameManager gameManager;

    private void Awake()
    {
        defaultPosition = transform.localPosition;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Agent")
        {
        }
    }


}
