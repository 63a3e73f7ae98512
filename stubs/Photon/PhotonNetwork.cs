// Stand-in for Photon's PhotonNetwork (Photon networking), playing alone: it connects at once,
// finds no rooms of others (a random join fails), makes rooms on this machine with the local
// player as master client, makes networked objects locally and calls their owner's
// OnPhotonSerializeView to write. Photon's callbacks go to every MonoBehaviour by SendMessage,
// one step a frame, as answers come from a server.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
    /// <summary>Photon's own view updates: OnPhotonSerializeView calls a second.</summary>
    public static int sendRateOnSerialize = 10;
    static readonly Queue<Action> answers = new Queue<Action>();
    static readonly List<PhotonView> views = new List<PhotonView>();
    static PhotonHandler handler;
    static int lastViewId;

    public static ServerSettings PhotonServerSettings { get; } = new ServerSettings();
    public static PhotonPlayer player { get; } = new PhotonPlayer();
    public static bool connecting { get; private set; }
    public static bool connected { get; private set; }
    public static Room room { get; private set; }
    public static bool inRoom { get { return room != null; } }
    public static PhotonPlayer masterClient { get { return room != null ? room.players[0] : null; } }
    public static bool isMasterClient { get { return room != null && masterClient == player; } }
    public static bool isNonMasterClientInRoom { get { return room != null && !isMasterClient; } }
    public static PhotonPlayer[] otherPlayers { get { return room != null ? room.players.FindAll(p => p != player).ToArray() : new PhotonPlayer[0]; } }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected || connecting)
        {
            Debug.LogWarning("ConnectUsingSettings() failed: already connected or connecting.");
            return false;
        }
        connecting = true;
        Answer(() => { connecting = false; connected = true; Send("OnJoinedLobby", null); });
        return true;
    }

    public static void Disconnect()
    {
        if (!connected && !connecting) return;
        answers.Clear();
        bool wasInRoom = room != null;
        LeaveRoomNow();
        connected = connecting = false;
        if (wasInRoom) Answer(() => Send("OnLeftRoom", null));
        Answer(() => Send("OnDisconnectedFromPhoton", null));
    }

    /// <summary>There are no rooms of others: the join fails as Photon's does when no room matches.</summary>
    public static bool JoinRandomRoom(ExitGames.Client.Photon.Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        if (!ReadyForRoom("JoinRandomRoom")) return false;
        Answer(() => Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }));
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!ReadyForRoom("CreateRoom")) return false;
        Answer(() =>
        {
            var r = new Room { name = roomName };
            if (roomOptions != null) r.customProperties.Merge(roomOptions.customRoomProperties);
            player.ID = 1;
            r.players.Add(player);
            room = r;
            Send("OnCreatedRoom", null);
            Send("OnJoinedRoom", null);
        });
        return true;
    }

    public static bool LeaveRoom()
    {
        if (room == null)
        {
            Debug.LogWarning("LeaveRoom() failed: not in a room.");
            return false;
        }
        LeaveRoomNow();
        Answer(() => Send("OnLeftRoom", null));
        Answer(() => Send("OnJoinedLobby", null));
        return true;
    }

    /// <summary>Only the master client may pass the role on; alone, it stays with the local player.</summary>
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer) { return isMasterClient; }

    /// <summary>Makes the prefab at Resources/prefabName here, its PhotonView owned by the local player.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        if (room == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate(" + prefabName + ") failed: not in a room.");
            return null;
        }
        var prefab = (GameObject)Resources.Load(prefabName, typeof(GameObject));
        var prefabView = prefab.GetComponent<PhotonView>();
        // Set on the prefab so that the clone's scripts see their view in Awake.
        prefabView.viewID = player.ID * 1000 + ++lastViewId;
        prefabView.owner = player;
        var go = (GameObject)Object.Instantiate(prefab, position, rotation);
        prefabView.viewID = 0;
        prefabView.owner = null;
        views.Add(go.GetComponent<PhotonView>());
        return go;
    }

    public static void Destroy(GameObject targetGo)
    {
        views.Remove(targetGo.GetComponent<PhotonView>());
        Object.Destroy(targetGo);
    }

    static bool ReadyForRoom(string operation)
    {
        if (connected && room == null) return true;
        Debug.LogError(operation + "() failed: not connected, or already in a room.");
        return false;
    }

    /// <summary>Leaving a room destroys the networked objects made in it, as Photon cleans up.</summary>
    static void LeaveRoomNow()
    {
        if (room == null) return;
        foreach (var v in views) if (v) Object.Destroy(v.gameObject);
        views.Clear();
        room = null;
        player.ID = -1;
    }

    static void Answer(Action answer)
    {
        if (handler == null) handler = new GameObject("PhotonMono") { hideFlags = HideFlags.HideInHierarchy }.AddComponent<PhotonHandler>();
        answers.Enqueue(answer);
    }

    /// <summary>Sends a Photon callback to every object with a MonoBehaviour.</summary>
    static void Send(string callback, object value)
    {
        var objects = new HashSet<GameObject>();
        foreach (MonoBehaviour mb in Object.FindObjectsOfType(typeof(MonoBehaviour))) objects.Add(mb.gameObject);
        foreach (var go in objects) if (go) go.SendMessage(callback, value, SendMessageOptions.DontRequireReceiver);
    }

    internal sealed class PhotonHandler : MonoBehaviour
    {
        float nextSerialize;

        void Update()
        {
            if (answers.Count > 0) answers.Dequeue()();
            if (room == null || Time.time < nextSerialize) return;
            nextSerialize = Mathf.Max(nextSerialize + 1f / sendRateOnSerialize, Time.time);
            views.RemoveAll(v => !v);
            foreach (var v in views.ToArray()) if (v.isMine) Serialize(v);
        }

        /// <summary>Calls the owner's OnPhotonSerializeView to write; no one is there to read it.</summary>
        static void Serialize(PhotonView view)
        {
            var info = new PhotonMessageInfo(player, Time.time);
            foreach (var mb in view.GetComponents<MonoBehaviour>())
            {
                var m = mb.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(PhotonStream), typeof(PhotonMessageInfo) }, null);
                if (m != null) m.Invoke(mb, new object[] { new PhotonStream(true), info });
            }
        }
    }
}

/// <summary>Stand-in for Photon's server settings (Photon networking): the application id, unused alone.</summary>
public class ServerSettings
{
    public string AppID;
}
