/*
 * Pushes non-kinematic rigidbodies that a CharacterController on this object runs into. The push
 * is horizontal, uses a fixed strength divided by the body's mass, and ignores hits made while
 * moving mostly downward.
 */
using UnityEngine;

public class RigidCollision : MonoBehaviour
{
    float pushPower = 0.7f;
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        Rigidbody body = hit.collider.attachedRigidbody;

        if (body == null || body.isKinematic)
            return;

        if (hit.moveDirection.y < -0.3)
            return;

        Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);

        body.AddForceAtPosition(pushDir * pushPower / body.mass, hit.moveDirection);
    }
}
