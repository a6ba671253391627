using UnityEngine;

/// <summary>The lobby's network menu.</summary>
public class NetworkMenu : MonoBehaviour
{
    //Set when the connection dropped after joining a room by name.
    public static bool JoinRoomException;
}
