// Stand-in for Photon PUN classic (PhotonNetwork, PhotonView, RPCs and view serialization), written
// from what the game's scripts call. The game's server is not here: this client's room lives in this
// process, an RPC runs at once on this client, and the entries marked "stand-in only" let the program
// play the server's part (join a room with other players, bring in a remote player's copy, hand a
// remote copy what its owner sent).
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPC : System.Attribute { }

public enum PhotonTargets { All, MasterClient, AllBuffered }

public class PhotonPlayer
{
    public int ID;
    public string NickName;

    /// <summary>The next player in the room by ID, back to the first after the last.</summary>
    public PhotonPlayer GetNext() =>
        PhotonNetwork.playerList.OrderBy(p => p.ID).FirstOrDefault(p => p.ID > ID) ?? PhotonNetwork.playerList.OrderBy(p => p.ID).First();
}

public class Room
{
    public int PlayerCount => PhotonNetwork.playerList.Length;
}

public struct PhotonMessageInfo { }

public class PhotonStream
{
    public bool isWriting { get; }
    internal readonly List<object> data;
    int read;

    internal PhotonStream(bool write, object[] received)
    {
        isWriting = write;
        data = received?.ToList() ?? new List<object>();
    }

    public void SendNext(object value) => data.Add(value);
    public object ReceiveNext() => data[read++];
}

public class PhotonView : Component
{
    private int id;
    public PhotonPlayer owner;
    /// <summary>What OnPhotonSerializeView wrote in the last step (stand-in only).</summary>
    public object[] sent;
    internal object[] received;

    public int viewID
    {
        get => id != 0 ? id : (id = ++PhotonNetwork.lastViewID);
        set => id = value;
    }

    /// <summary>A view without an owner belongs to the room and is run by the master client.</summary>
    public bool isMine => owner == null ? PhotonNetwork.isMasterClient : owner == PhotonNetwork.player;

    public static PhotonView Find(int viewID) =>
        Host.objects.SelectMany(g => g.components.OfType<PhotonView>()).FirstOrDefault(v => v.viewID == viewID);

    /// <summary>Runs the [PunRPC] method of that name on this view's object, on this client.</summary>
    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient) return;
        foreach (UnityEngine.MonoBehaviour b in gameObject.components.OfType<UnityEngine.MonoBehaviour>().ToList())
        {
            MethodInfo m = Host.Method(b.GetType(), methodName);
            if (m != null && m.IsDefined(typeof(PunRPC)))
            {
                m.Invoke(b, BindingFlags.DoNotWrapExceptions, null, parameters, null);
                return;
            }
        }
        Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with [PunRPC]");
    }
}

public static class PhotonNetwork
{
    public static PhotonPlayer player;
    public static PhotonPlayer[] playerList = new PhotonPlayer[0];
    public static PhotonPlayer masterClient;
    public static Room room;
    public static bool inRoom;
    internal static int lastViewID;
    static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    public static bool isMasterClient => player != null && player == masterClient;

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        masterClient = masterClientPlayer;
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) =>
        Spawn(prefabName, position, rotation, player);

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) =>
        Spawn(prefabName, position, rotation, null);

    public static void Destroy(GameObject targetGo) => Object.Destroy(targetGo);

    public static void LeaveRoom()
    {
        inRoom = false;
        room = null;
    }

    /// <summary>Stand-in only: registers a template that Instantiate finds by its name.</summary>
    public static void RegisterPrefab(GameObject template) => prefabs[template.name] = Host.Prefab(template);

    /// <summary>Stand-in only: this client joins a room as its first player and master, with the others.</summary>
    public static void HostRoom(string nickName, params string[] otherNickNames)
    {
        playerList = new[] { nickName }.Concat(otherNickNames).Select((n, i) => new PhotonPlayer { ID = i + 1, NickName = n }).ToArray();
        player = masterClient = playerList[0];
        room = new Room();
        inRoom = true;
    }

    /// <summary>Stand-in only: the copy of an object that another player instantiated.</summary>
    public static GameObject InstantiateRemote(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation) =>
        Spawn(prefabName, position, rotation, owner);

    /// <summary>Stand-in only: what the owner of a remote view sent; the view reads it in the next step.</summary>
    public static void ReceiveFromOwner(PhotonView view, params object[] data) => view.received = data;

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, PhotonPlayer owner)
    {
        GameObject go = Object.Instantiate(prefabs[prefabName], position, rotation);
        foreach (PhotonView v in Host.Tree(go).SelectMany(g => g.components.OfType<PhotonView>()))
        {
            v.owner = owner;
            v.viewID = (owner?.ID ?? 0) * 1000 + ++lastViewID;
        }
        return go;
    }

    // Each step a remote view reads what its owner sent, before the scripts' Update; after it, a
    // view of this client writes its state.
    internal static void Serialize(bool write)
    {
        foreach (PhotonView v in Host.objects.Where(g => g.live).SelectMany(g => g.components.OfType<PhotonView>()).ToList())
        {
            if (v.isMine != write || (!write && v.received == null)) continue;
            PhotonStream stream = new PhotonStream(v.isMine, v.isMine ? null : v.received);
            foreach (UnityEngine.MonoBehaviour b in v.gameObject.components.OfType<UnityEngine.MonoBehaviour>().ToList())
                Host.Send(b, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
            if (v.isMine) v.sent = stream.data.ToArray(); else v.received = null;
        }
    }
}
