/*
 * Spawns the local player's networked prefab at the spawn point when the scene starts. Every 5
 * seconds the master client also spawns three enemies at that same point.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Pun.UtilityScripts;
using UnityEngine.UIElements;

public class Manager : MonoBehaviour
{
    public string player_prefab;
    public Transform spawn_point;
    public string enemy;
    private float timer = 5f;
    // Start is called before the first frame update
    void Start()
    {
        Spawn();
    }

    // Update is called once per frame
    public void Update()
    {
        // Non-master clients keep counting down without a reset, so a client that becomes master
        // spawns enemies on its next frame.
        timer -= Time.deltaTime;
        if (timer < 0f && PhotonNetwork.IsMasterClient)
        {
            timer = 5f;
            for (int i = 0; i < 3; i++)
            { 
                SpawnEnemy();
            }
        }
    }

    public void Spawn()
    {
        PhotonNetwork.Instantiate(player_prefab, spawn_point.position, spawn_point.rotation);
    }

    public void SpawnEnemy()
    {
        PhotonNetwork.Instantiate(enemy, spawn_point.position, spawn_point.rotation);
    }
}
