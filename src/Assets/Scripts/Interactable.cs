/*
 * Base for objects with health that can be interacted with and destroyed.
 */
using Photon.Pun;
using UnityEngine;

public abstract class Interactables : MonoBehaviourPunCallbacks
{
    public int health;

    public abstract void Interact(int type, int amount);
    public abstract void Destroy();
}
