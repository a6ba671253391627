// Stand-in for Photon PUN and Realtime, with a plain in-process stand-in for the Photon game server
// (GameServer): one client, rooms by name, remote players, their network cars and a dropped connection.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Photon.Pun;
using Photon.Realtime;

namespace Photon.Realtime
{
    public enum JoinType { CreateRoom, JoinRoom }

    public enum DisconnectCause { None, ServerTimeout }

    public class Player
    {
        public string NickName;
        public int ActorNumber;
    }

    public class Room
    {
        public string Name;
        internal List<Player> _players = new List<Player>();
        internal int _lastActor;

        internal Player Add(string nick)
        {
            Player p = new Player { NickName = nick, ActorNumber = ++_lastActor };
            _players.Add(p);
            return p;
        }
    }

    public class LoadBalancingClient
    {
        public bool IsConnected;
        public JoinType LastJoinType;
        public Room CurrentRoom;
        public Player LocalPlayer = new Player { ActorNumber = -1 };
    }

    // The game server: rooms by name, and what the other clients in them do.
    public static class GameServer
    {
        public static readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();

        public static Room Open(string name) => Rooms[name] = new Room { Name = name };

        public static void Enter(string room, string nick)
        {
            Player p = Rooms[room].Add(nick);
            PhotonNetwork.Tell(room, t => t.OnPlayerEnteredRoom(p));
        }

        public static void Leave(string room, string nick)
        {
            Player p = Rooms[room]._players.First(x => x.NickName == nick);
            Rooms[room]._players.Remove(p);
            PhotonNetwork.Tell(room, t => t.OnPlayerLeftRoom(p));
        }

        // A car made on the network by the given actor reaches this client.
        public static GameObject Instantiate(int actorNumber, string prefabName, Vector3 position, Quaternion rotation)
        {
            GameObject car = Addressables.PlaceholderCar(prefabName);
            car.transform.SetPositionAndRotation(position, rotation);
            car.GetComponent<Photon.Pun.PhotonView>().OwnerActorNr = actorNumber;
            return car;
        }

        public static void Drop()
        {
            LoadBalancingClient client = PhotonNetwork.NetworkingClient;
            client.CurrentRoom?._players.Remove(client.LocalPlayer);
            client.CurrentRoom = null;
            client.IsConnected = false;
            PhotonNetwork.Tell(null, t => t.OnDisconnected(DisconnectCause.ServerTimeout));
        }
    }
}

namespace Photon.Pun
{
    public class PhotonView : MonoBehaviour
    {
        public int OwnerActorNr;
        public bool IsMine => OwnerActorNr == PhotonNetwork.LocalPlayer.ActorNumber;
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
    }

    public static class PhotonNetwork
    {
        public static LoadBalancingClient NetworkingClient = new LoadBalancingClient();
        static readonly List<MonoBehaviourPunCallbacks> _targets = new List<MonoBehaviourPunCallbacks>();

        public static bool IsConnected => NetworkingClient.IsConnected;
        public static bool IsConnectedAndReady => NetworkingClient.IsConnected;
        public static bool InRoom => CurrentRoom != null;
        public static Room CurrentRoom => NetworkingClient.CurrentRoom;
        public static Player LocalPlayer => NetworkingClient.LocalPlayer;
        public static Player[] PlayerList => CurrentRoom?._players.ToArray() ?? new Player[0];
        public static Player[] PlayerListOthers => PlayerList.Where(p => p != LocalPlayer).ToArray();

        public static string NickName
        {
            get => LocalPlayer.NickName;
            set => LocalPlayer.NickName = value;
        }

        public static void AddCallbackTarget(MonoBehaviourPunCallbacks target) => _targets.Add(target);
        public static void RemoveCallbackTarget(MonoBehaviourPunCallbacks target) => _targets.Remove(target);

        // Calls back the targets, when this client is in the room (any room for null).
        internal static void Tell(string room, System.Action<MonoBehaviourPunCallbacks> callback)
        {
            if (room == null || CurrentRoom?.Name == room) _targets.ToList().ForEach(callback);
        }

        /// <summary>
        /// PUN connects asynchronously and reports through callbacks. Here the client counts as
        /// connected as soon as this returns.
        /// </summary>
        public static bool ConnectUsingSettings() => NetworkingClient.IsConnected = true;

        /// <summary>
        /// In PUN, creating a room whose name is taken fails. Here Open replaces that room, and the
        /// join happens at once with no OnCreatedRoom or OnJoinedRoom callback.
        /// </summary>
        public static bool CreateRoom(string roomName)
        {
            GameServer.Open(roomName);
            return Join(roomName, JoinType.CreateRoom);
        }

        public static bool JoinRoom(string roomName) => Join(roomName, JoinType.JoinRoom);

        static bool Join(string roomName, JoinType type)
        {
            if (!IsConnected || InRoom || !GameServer.Rooms.TryGetValue(roomName, out Room room)) return false;
            NetworkingClient.LastJoinType = type;
            NetworkingClient.LocalPlayer = room.Add(NickName);
            NetworkingClient.CurrentRoom = room;
            return true;
        }

        /// <summary>
        /// PUN leaves asynchronously and returns a bool. Here the player is removed and OnLeftRoom
        /// reaches the targets before this returns.
        /// </summary>
        public static void LeaveRoom()
        {
            CurrentRoom._players.Remove(LocalPlayer);
            NetworkingClient.CurrentRoom = null;
            Tell(null, t => t.OnLeftRoom());
        }

        /// <summary>
        /// PUN loads the named prefab, from Resources by default. Here a blank placeholder car is
        /// built for the local actor.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation) =>
            GameServer.Instantiate(LocalPlayer.ActorNumber, prefabName, position, rotation);

        // Only the owner may destroy a network object.
        public static void Destroy(PhotonView view)
        {
            if (view.IsMine) Object.Destroy(view.gameObject);
        }

        public static void Destroy(GameObject go) => Destroy(go.GetComponent<PhotonView>());
    }
}
