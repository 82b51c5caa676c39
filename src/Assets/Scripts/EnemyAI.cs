/*
 * Chases a player over the NavMesh and takes sword hits. It changes colour with each hit and is
 * removed over the network once HP falls below zero. Start and Update keep the agent's destination
 * on a PlayerController found in the scene, and look one up again if the current one is gone.
 */
using UnityEngine;
using UnityEngine.AI;
using Photon.Pun;

public class EnemyAI : MonoBehaviour
{
    int HP = 2;
    Transform destination;
    NavMeshAgent navMeshAgent;
    Renderer crenderer;
    // Start is called before the first frame update
    void Start()
    {
        navMeshAgent = GetComponent<NavMeshAgent>();
        crenderer = GetComponent<Renderer>();
        destination = FindObjectOfType<PlayerController>().transform;
        SetDestination();
    }

    // Update is called once per frame
    void Update()
    {
        // Sets the destination again every frame so the agent keeps up with a moving player.
        if (destination != null)
        {
            SetDestination();
        }
        else
        {
            destination = FindObjectOfType<PlayerController>().transform;
        }
    }

    void SetDestination()
    {
        navMeshAgent.SetDestination(destination.transform.position);
    }

    private void OnTriggerEnter(Collider collision)
    {
        Debug.Log("Collided");
        if (collision.gameObject.tag == "Sword")
        {
            Debug.Log("Sword");
            // Starting from 2, hits take HP to 1 (magenta), then 0 (yellow), then -1, so the third
            // sword hit destroys the enemy.
            HP -= 1;


            if (HP == 2)
            {
                crenderer.material.SetColor("_Color", Color.red);
            }
            else if (HP == 1)
            {
                crenderer.material.SetColor("_Color", Color.magenta);
            }
            else if (HP == 0)
            {
                crenderer.material.SetColor("_Color", Color.yellow);
            }
            else if (HP < 0)
            {
                PhotonNetwork.Destroy(this.gameObject);
            }

        }


    }
}
