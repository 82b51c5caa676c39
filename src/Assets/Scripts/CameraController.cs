/*
 * Keeps the camera following the locally owned player with a smoothed offset, and follows tighter
 * or looser depending on whether that player is sprinting. Awake takes the target and its
 * PlayerController from the parent's second child. Each frame the camera disables itself on
 * clients that don't own it.
 */
using Photon.Pun;
using UnityEngine;

public class CameraController : MonoBehaviourPunCallbacks
{
    [SerializeField] Transform target;
    [SerializeField] PlayerController playerController;

    [SerializeField] Vector3 offset;
    [SerializeField] Vector2 lerpSpeeds;
    [SerializeField] float smoothSpeed;

    public float lerpTime;
    private float lerpVelocity;
    private Vector3 currentPos;
    private Vector3 currVelocity;

    void Awake()
    {
        // Expects the camera and player to share a parent, with the player as child index 1.
        GameObject g = transform.parent.GetChild(1).gameObject;
        target = g.transform;
        playerController = g.GetComponent<PlayerController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!photonView.IsMine)
        {
            gameObject.SetActive(false);
            return;
        }

        // lerpTime is itself eased toward lerpSpeeds.x when sprinting and toward lerpSpeeds.y
        // otherwise, then used as the follow smooth time, so a smaller value keeps the camera
        // closer.
        lerpTime = Mathf.SmoothDamp(lerpTime, playerController.sprinting ? lerpSpeeds.x : lerpSpeeds.y, ref lerpVelocity, smoothSpeed);
        transform.position = Vector3.SmoothDamp(transform.position, target.position + offset, ref currVelocity, lerpTime);

    }
}
