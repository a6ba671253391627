/*
 * Sets up a fresh driving scene the way the lobby and the scene file would. It resets the engine,
 * game server, Photon client and shared static state, and in multi mode connects and then joins or
 * creates the room. It then creates the camera, dashboard, customizer, canvas with its dropdown,
 * and spawner, and fills the spawner's private fields by reflection with those objects. None of
 * the new components runs Awake or Start until the first engine frame.
 */
using System.Reflection;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

/// <summary>Unity's part: builds a driving scene's objects as the scene file holds them.</summary>
public class DrivingScene
{
    /// <summary>
    /// Program's join and leave commands address the same room.
    /// </summary>
    public const string RoomName = "Room1";

    public RCC_Camera Camera;
    public RCC_DashboardInputs Dashboard;
    public RCC_CustomizerExample Customizer;
    public Dropdown BehaviorType;
    public MCM_SpawnPlayerCar Spawner;

    ///<summary>A fresh engine and scene; mode is single, multi (connected, in a room joined by name) or multi-unconnected.</summary>
    public static DrivingScene Build(string sceneName, string mode, bool createRoom = false)
    {
        // Must come first: it destroys the old scene's objects, makes an empty active scene named
        // sceneName, and clears PlayerPrefs, so everything created below lands in the new scene.
        Engine.Reset(sceneName);
        GameServer.Rooms.Clear();
        // A new client is unconnected, in no room, and its local player has actor number -1, which
        // is what single and multi-unconnected keep.
        PhotonNetwork.NetworkingClient = new LoadBalancingClient();
        // Every mode but "single" counts as multiplayer, so "multi-unconnected" differs from
        // "multi" only by skipping the connect and join below.
        GameManager.SingleMultiPref = mode == "single" ? GameProperties.SinglePlayer : GameProperties.MultiPlayer;
        GameManager.MapCamViewActive = false;
        GameManager.GraphicsQualityLevel = 0;
        RCC_Customization.InCustomizeMode = false;
        NetworkMenu.JoinRoomException = false;

        // What the lobby did before loading the scene.
        if (mode == "multi")
        {
            PhotonNetwork.ConnectUsingSettings();
            // Set before joining, because the join registers the local player in the room under
            // the current NickName.
            PhotonNetwork.NickName = "Driver";
            if (createRoom)
            {
                PhotonNetwork.CreateRoom(RoomName);
            }
            else
            {
                // The room must exist before JoinRoom, which returns false for a name the server
                // does not know.
                GameServer.Open(RoomName);
                PhotonNetwork.JoinRoom(RoomName);
            }
        }

        DrivingScene scene = new DrivingScene();
        scene.Camera = new GameObject("RCC Camera").AddComponent<RCC_Camera>();
        scene.Dashboard = new GameObject("RCC Dashboard").AddComponent<RCC_DashboardInputs>();
        scene.Customizer = new GameObject("RCC Customizer").AddComponent<RCC_CustomizerExample>();
        GameObject repairBtn = new GameObject("Repair Button");
        repairBtn.transform.SetParent(scene.Customizer.transform);
        scene.Customizer.RepairBtnCanvasGroup = repairBtn.AddComponent<CanvasGroup>();

        GameObject canvas = new GameObject("MCM_CANVAS");
        GameObject dropdown = new GameObject("Behavior Type");
        dropdown.transform.SetParent(canvas.transform);
        scene.BehaviorType = dropdown.AddComponent<Dropdown>();

        scene.Spawner = new GameObject("MCM_SpawnPlayerCar").AddComponent<MCM_SpawnPlayerCar>();
        // The dropdown fires only on a real change, so setting it to its current value never
        // reaches the spawner.
        scene.BehaviorType.onValueChanged += _ => scene.Spawner.SetBehaviorTypeFromDropdown();
        // Each name must match a field declared on MCM_SpawnPlayerCar itself. Otherwise GetField
        // gives null and Set throws a NullReferenceException.
        Set(scene.Spawner, "_skin2", new GUISkin { name = "Skin2" });
        Set(scene.Spawner, "_rccCamera", scene.Camera);
        Set(scene.Spawner, "_rccDashboardInputs", scene.Dashboard);
        Set(scene.Spawner, "_rcc_CustomizerExample", scene.Customizer);
        Set(scene.Spawner, "_mcm_CANVAS", canvas);
        Set(scene.Spawner, "_behaviorType", scene.BehaviorType);
        Set(scene.Spawner, "_spawnPointDev", new GameObject("SpawnPointDev").transform);
        return scene;
    }

    // Sets a [SerializeField] field, as Unity does from the scene file.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
