/*
 * Turns the player camera's local yaw from the herder's target on the same object, following a
 * damped second-order rule. With no target set on the Herder_DMPController, the frame is skipped.
 */
using UnityEngine;

using static UnityEngine.GraphicsBuffer;

public class Herder_Head_DMPController : MonoBehaviour
{
    public Camera playerCamera;
    public GameObject HMD;
    public Transform currentTargetObject;

    public float b = 1.0f;
    public float kg = 1.0f;

    private float aDx;

    public void Start()
    {
        currentTargetObject = null;
    }
    private void Update()
    {
        currentTargetObject = GetComponent<Herder_DMPController>().currentTargetObject;
        if (currentTargetObject == null) return;

        var tAngle = Vector3.SignedAngle(currentTargetObject.position - transform.position, transform.forward, Vector3.up);
        // Current yaw minus the signed angle from the target direction to forward, both in
        // degrees.
        var head_Angle = transform.eulerAngles.y - tAngle;

        Debug.Log(tAngle.ToString() + "  "+ head_Angle.ToString());

        float accX = (-b * aDx - (kg) * head_Angle);

        aDx = accX * Time.deltaTime;

        // Sets the camera's yaw to aDx rather than adding to it. For b = 1, kg = 1, aDx = 0,
        // head_Angle 30 and a 0.02 s frame, the yaw becomes -0.6°.
        Quaternion playerCamRotation = Quaternion.Euler(new Vector3(0f, aDx, 0f));
        Debug.Log(playerCamRotation);
        playerCamera.transform.localRotation = playerCamRotation;

    }
}
