/*
 * Connects to Photon on load, tries to join the room named Default, and creates that room if
 * joining fails. Once in a room, only the first player loads scene 1, and automatic scene sync
 * takes later joiners to the master's scene.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class MainMenu : MonoBehaviourPunCallbacks
{
    // Start is called before the first frame update
    public void Awake()
    {
        // Lets the master client's LoadLevel call move every client in the room to the same scene.
        PhotonNetwork.AutomaticallySyncScene = true;
        Connect();

    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("Connected");
        Join();
        base.OnConnectedToMaster();
    }

    public override void OnJoinedRoom()
    {
        StartGame();
        base.OnJoinedRoom();
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        // Joining fails when no Default room exists yet, so the first client creates it; creating
        // a room also ends in OnJoinedRoom.
        Create();
        base.OnJoinRoomFailed(returnCode, message);
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        Create();
        base.OnJoinRandomFailed(returnCode, message);
    }

    public void Connect()
    {
        Debug.Log("Trying to connect");
        PhotonNetwork.GameVersion = "0.0.0";
        PhotonNetwork.ConnectUsingSettings();
    }

    public void Create()
    {
        PhotonNetwork.CreateRoom("Default");
    }

    public void Join()
    {
        PhotonNetwork.JoinRoom("Default");
    }

    public void StartGame()
    {
        
        // Only a player count of 1 loads the level, so the room's creator is the one who starts
        // the game.
        if (PhotonNetwork.CurrentRoom.PlayerCount == 1)
        {
            PhotonNetwork.LoadLevel(1);
        }
    }
}
