// Stand-in for Photon PUN and its cloud: one client, and the rooms live in this process.
using System;
using System.Collections.Generic;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Realtime
{
    public class Room
    {
        public int PlayerCount;
    }
}

namespace Photon.Pun.UtilityScripts { }

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        /// <summary>
        /// A plain field that only Instantiate sets true here; in PUN, IsMine is read-only and
        /// comes from the view's owner.
        /// </summary>
        public bool IsMine;
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>() ?? transform.parent.GetComponent<PhotonView>();
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
    }

    public static class PhotonNetwork
    {
        public static bool AutomaticallySyncScene;
        public static string GameVersion;
        public static Room CurrentRoom;
        // First in its room, or outside one.
        public static bool IsMasterClient => CurrentRoom?.PlayerCount is null or 1;
        // Given by the host.
        public static Dictionary<string, Func<GameObject>> prefabs = new();
        static Dictionary<string, Room> rooms = new();

        static void Callback(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (MonoBehaviourPunCallbacks target in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>()) callback(target);
        }

        /// <summary>
        /// Callbacks run at once inside the call; PUN delivers them later, from its message loop.
        /// </summary>
        public static void ConnectUsingSettings() => Callback(c => c.OnConnectedToMaster());

        public static void JoinRoom(string roomName)
        {
            if (!rooms.TryGetValue(roomName, out CurrentRoom))
            {
                Callback(c => c.OnJoinRoomFailed(32758, "Game does not exist"));
                return;
            }
            CurrentRoom.PlayerCount++;
            Callback(c => c.OnJoinedRoom());
        }

        public static void CreateRoom(string roomName)
        {
            // An existing room of the same name is replaced here, where PUN would fail the create.
            rooms[roomName] = new Room();
            JoinRoom(roomName);
        }

        public static void Destroy(GameObject gameObject) => UnityEngine.Object.Destroy(gameObject);

        public static void LoadLevel(int levelNumber) => SceneManager.LoadScene(levelNumber);

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            GameObject gameObject = prefabs[prefabName]();
            gameObject.transform.position = position;
            gameObject.transform.rotation = rotation;
            gameObject.GetComponent<PhotonView>().IsMine = true;
            return gameObject;
        }
    }
}
