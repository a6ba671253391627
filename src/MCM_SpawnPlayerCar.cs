using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Photon.Pun;
using Photon.Realtime;
using TMPro;

/// <summary>
/// This script spawns player car and call it by Photon or normally(if offline mode enabled).
/// Also, it resets cars's positon and manages some MCM options.
/// </summary>
public class MCM_SpawnPlayerCar : MonoBehaviourPunCallbacks
{
    [Space(10)]
    [SerializeField] private GUISkin _skin2;
    private Rect _playersListGuiRect;
    private float _playersListGuiRect_Width = 160;
    //Use lowercase string!!!
    private Dictionary<int, string> _playerListEntries = new Dictionary<int, string>();

    //Customizer
    [HorizontalLine]
    [SerializeField] private RCC_Camera _rccCamera;                                                        //RCC camera script.
    [SerializeField] private RCC_DashboardInputs _rccDashboardInputs;
    [SerializeField] private RCC_CustomizerExample _rcc_CustomizerExample;                                 //RCC customizer script.

    //Networking
    private LoadBalancingClient _networkingClient;
    private GameObject _singlePlayerCar;
    private GameObject _multiplayerCar;

    //Misc
    private bool _backBtnClicked;

    //Player
    public static GameObject PlayerCar { get; private set; }                                               //Our playerCars(main).
    public Transform RearViewCamera { get; private set; }                                                  //Player's car rear view camera
    private Vector3 _lastKnownPos;                                                                         //Our car's position..
    private Quaternion _lastKnownRot;

    //Can reset car
    public static bool CanResetCar { get; private set; } = true;

    //Player car's transform data
    private Vector3 _singleCarTransformPosition;
    private Quaternion _singleCarTransformRotation;

    //Selected car index
    private int _selectedCarPref;                                                                          //We'll get selected player car index from playerprefs(number) to determine which car to spawn.
    [HorizontalLine]
    [SerializeField] private GameObject _mcm_CANVAS;
    [SerializeField] private Dropdown _behaviorType;

    //Caching Stuff
    private int _selectedCarIndex;
    private int _selectedBehaviorIndex;
    private Scene _currentScene;
    private string _sceneName;

    //Editor Stuff
    [HorizontalLine]
    [SerializeField] private Transform _spawnPointDev;                                                     //Debug spawn point.

    //OnPlayerCarUpdate, OnResetCarFromCustomizationMode events
    public static event Action OnPlayerCarUpdate;
    public static event Action OnResetCarFromCustomizationMode;
    

    ///<summary>Get scripts, controller ref, etc.</summary>
    
    public void Awake()
    {
        //Multiplayer mode is selected but we are not connected to Photon so let's load lobby
        if (!PhotonNetwork.IsConnectedAndReady && GameManager.SingleMultiPref == GameProperties.MultiPlayer)
        {
            // Leaves for the lobby when multiplayer was chosen without a ready connection.
            SceneManager.LoadScene(GameProperties.Lobby_Scene_Name);
            return;
        }

        _currentScene = SceneManager.GetActiveScene();
        _sceneName = _currentScene.name;
        _networkingClient = PhotonNetwork.NetworkingClient;

        _playerListEntries = new Dictionary<int, string>();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }
    public override void OnDisable()
    {
        base.OnDisable();
    }

    ///<summary>Calling photon and loading car here.</summary>
    private void Start()
    {
        // The same check is repeated here because the scene load above does not stop Start from
        // running on this object.
        if (!PhotonNetwork.IsConnectedAndReady && GameManager.SingleMultiPref == GameProperties.MultiPlayer)
        {
            return;
        }
        // Recomputed every 0.12 s so the player list follows changes in screen size.
        InvokeRepeating("CalculateGuiElementsSize", 0.1f, 0.12f);

        // Runs every second for the lifetime of this object and re-enables resetting after each
        // spawn.
        InvokeRepeating("SetCanResetCarTrue", 1, 1);

        //Get player pref.
        _selectedCarPref = PlayerPrefs.GetInt(GamePrefs.Selected_Car_Pref);
        _selectedCarIndex = _selectedCarPref;

        // Falls back to 0 when no behavior type has been saved.
        if (_behaviorType) _behaviorType.value = PlayerPrefs.GetInt(GamePrefs.CarBehaviorTypePref, 0);
        
        //We gave 0.2f sec of delay because of loading time in case of Multiplayer mode.
        Invoke("SpawnToStart", 0.2f);

        Invoke("UpdatePlayerListEntries", 0.2f);

        //Start calling CarsInRoom method only if we are in mutiplayer mode
        if (GameManager.SingleMultiPref == GameProperties.MultiPlayer) InvokeRepeating("CarsInRoom", 4, 2);
    }

    private void CalculateGuiElementsSize()
    {
        // Worked example: on a 1920 x 1080 screen, x = 1920 - 200 = 1720 and y = 302.4. The height
        // is 777.6, so the box reaches the bottom edge.
        _playersListGuiRect = new Rect(Screen.width - (_playersListGuiRect_Width + 40), Screen.height * 0.28f, _playersListGuiRect_Width, Screen.height * 0.72f);
    }

    public void OnGUI()
    {
        // The player list is drawn only while connected and while the map camera view is off.
        if (!PhotonNetwork.IsConnected || GameManager.MapCamViewActive)
        {
            return;
        }

        GUI.skin = _skin2;

        GUILayout.BeginArea(_playersListGuiRect);
        if (PhotonNetwork.InRoom)
        {
            GUILayout.Label("  " + PhotonNetwork.CurrentRoom.Name);
            GUILayout.Space(4);
            GUILayout.Label(PhotonNetwork.PlayerList.Length + " players in scene.");
            GUILayout.Label("You: " + PhotonNetwork.LocalPlayer.NickName);
            foreach (string player in _playerListEntries.Values)
            {
                GUILayout.Label(" " + player);
            }
        }

        GUILayout.EndArea();
    }

    ///<summary>Spawn player car.</summary>
    private void SpawnToStart()
    {
        //Getting  selected car idx and behavior.
        _selectedCarPref = PlayerPrefs.GetInt(GamePrefs.Selected_Car_Pref);
        _selectedCarIndex = _selectedCarPref;

        //SINGLE PLAYER
        if (GameManager.SingleMultiPref == GameProperties.SinglePlayer)
        {
            if (_sceneName == GameProperties.Scene1_Name)
            {
                // Unity's float Range accepts its bounds in either order, so z lands between -197
                // and -2.
                _singleCarTransformPosition = new Vector3(UnityEngine.Random.Range(-930f, -600f), 0.2f, UnityEngine.Random.Range(-2f, -197f));
                _singleCarTransformRotation = Quaternion.Euler(new Vector3(0, 90, 0));
            }
                
            else if (_sceneName == GameProperties.Scene2_Name)
            {
                _singleCarTransformPosition = new Vector3(UnityEngine.Random.Range(-110f, 0f), 0.2f,
                UnityEngine.Random.Range(-90f, -30f));
                _singleCarTransformRotation = Quaternion.Euler(new Vector3(0, 90, 0));
            }
            else if (_sceneName == GameProperties.Scene3_Name)
            {
                _singleCarTransformPosition = new Vector3(UnityEngine.Random.Range(529f, 612f), 0.2f,
                UnityEngine.Random.Range(-3.2f, 2.82f));
                _singleCarTransformRotation = Quaternion.Euler(new Vector3(0, -90, 0));
            }

            //Load our previously picked custom car via index pref
            Addressables.LoadAssetAsync<GameObject>(GameProperties.PlayerCars[_selectedCarIndex]).Completed += (loadOp) =>
            {
                // The final true tracks the handle, so DestroyPlayerCar can free this instance
                // with ReleaseInstance. The index must lie within PlayerCars, or the lookup
                // throws.
                Addressables.InstantiateAsync(GameProperties.PlayerCars[_selectedCarIndex], null, false, true).Completed += (op) =>
                {
                    // The instance holds its own reference, so the load handle is released.
                    Addressables.Release(loadOp);
                    _singlePlayerCar = op.Result;

                    _singlePlayerCar.transform.SetPositionAndRotation(_singleCarTransformPosition, _singleCarTransformRotation);
                    _singlePlayerCar.tag = "Player";

                    // Resets are blocked right after a spawn. SetCanResetCarTrue, repeating every
                    // second, reopens them, so a new reset waits up to about one second.
                    CanResetCar = false;

                    _singlePlayerCar.GetComponent<RCC_CarControllerV3>().canControl = true;

                    SetPlayerCarFieldToScripts();
                };
            };
        }
        //MULTIPLAYER
        else if (GameManager.SingleMultiPref == GameProperties.MultiPlayer && PhotonNetwork.IsConnectedAndReady && PhotonNetwork.InRoom)
        {
            if (_sceneName == GameProperties.Scene1_Name)
            {
                // Network instantiation creates this car on every client in the room, owned by
                // this client.
                _multiplayerCar = PhotonNetwork.Instantiate(GameProperties.PlayerCars[_selectedCarIndex],
                new Vector3(UnityEngine.Random.Range(-930f, -600f), 0.2f,
                UnityEngine.Random.Range(-2f, -197f)),
                Quaternion.Euler(new Vector3(0, 90, 0)));
            }
                
            else if (_sceneName == GameProperties.Scene2_Name)
            {
                _multiplayerCar = PhotonNetwork.Instantiate(GameProperties.PlayerCars[_selectedCarIndex],
                new Vector3(UnityEngine.Random.Range(-110f, 0f), 0.2f,
                UnityEngine.Random.Range(-90f, -30f)),
                Quaternion.Euler(new Vector3(0, 90, 0)));
            }
            else if (_sceneName == GameProperties.Scene3_Name)
            {
                _multiplayerCar = PhotonNetwork.Instantiate(GameProperties.PlayerCars[_selectedCarIndex],
                new Vector3(UnityEngine.Random.Range(529f, 612f), 0.2f,
                UnityEngine.Random.Range(-3.2f, 2.82f)),
                Quaternion.Euler(new Vector3(0, -90, 0)));
            }

            _multiplayerCar.GetComponent<RCC_CarControllerV3>().canControl = true;
            _multiplayerCar.tag = "Player";

            CanResetCar = false;

            SetPlayerCarFieldToScripts();
        }
    }

    ///<summary>Respawns the car in place, keeping its last position and rotation.</summary>
    public void ResetOrSpawnCar()
    {
        if (!CanResetCar || !PlayerCar)
            return;

        //Caching values...
        _lastKnownPos = new Vector3();
        _lastKnownRot = new Quaternion();

        Transform myCarTransform = PlayerCar.transform;
        // up.y > 0 means the roof points above the horizon.
        if (myCarTransform.up.y > 0)
        {
            // Upright case, worked example: with the car at (10, 0, 5) and up (0, 1, 0), the
            // offset is (0, 0.2, 0), so the car respawns at (10, 0.2, 5). A tilted up vector also
            // shifts the point sideways.
            _lastKnownPos = myCarTransform.position + (myCarTransform.up + new Vector3(0, -0.8f, 0));
            _lastKnownRot = myCarTransform.rotation;
        }
        else
        {
            _lastKnownPos = myCarTransform.position;
            // When the roof points down, LookRotation with the default up axis keeps the heading
            // but drops the roll, so the car comes back on its wheels.
            _lastKnownRot = Quaternion.LookRotation(myCarTransform.forward);
        }

        DestroyPlayerCar();
        // The short delay lets the destroy go through before the new car appears. ReSpawnInPlace
        // uses the pose captured above.
        Invoke("ReSpawnInPlace", .02f);
    }

    ///<summary>Respawns the car at the scene's start position via SpawnToStart().</summary>
    public void ResetOrSpawnCarToStart()
    {
        if (!CanResetCar || !PlayerCar)
            return;

        DestroyPlayerCar();
        Invoke("SpawnToStart", .02f);
    }
    public void DestroyPlayerCar()
    {
        if (!PlayerCar)
            return;

        //Offlinemode exit
            if (GameManager.SingleMultiPref == GameProperties.SinglePlayer)
            {
                // Releases the Addressables instance that SpawnToStart or ReSpawnInPlace created.
                Addressables.ReleaseInstance(_singlePlayerCar);
            }

            //This goes to scenemanager, not to car.For online mode exit
            else if (GameManager.SingleMultiPref == GameProperties.MultiPlayer && PhotonNetwork.IsConnectedAndReady)
            {
                // Network destroy removes this car on all clients in the room.
                PhotonNetwork.Destroy(_multiplayerCar);
            }

        // References are cleared so the camera, dashboard and customizer stop pointing at the
        // removed car. The event then tells listeners there is no car.
        PlayerCar = null;
        _rccCamera.PlayerCar = null;
        _rccDashboardInputs.rcc_CarControllerV3 = null;

        _rcc_CustomizerExample.rcc_CarControllerV3 = null;
        _rcc_CustomizerExample.RepairBtnCanvasGroup.alpha = 0;               //This just hides repair button

        OnPlayerCarUpdate?.Invoke();
    }
    private void ReSpawnInPlace()
    {
        _selectedCarPref = PlayerPrefs.GetInt(GamePrefs.Selected_Car_Pref);
        _selectedCarIndex = _selectedCarPref;
        
        //SINGLE PLAYER
        if (GameManager.SingleMultiPref == GameProperties.SinglePlayer)
        {
            _singleCarTransformPosition = _lastKnownPos;
            _singleCarTransformRotation = _lastKnownRot;
                  
            //Load our previously picked custom car via index pref
            Addressables.LoadAssetAsync<GameObject>(GameProperties.PlayerCars[_selectedCarIndex]).Completed += (loadOp) =>
            {
                Addressables.InstantiateAsync(GameProperties.PlayerCars[_selectedCarIndex], null, false, true).Completed += (op) =>
                {
                    // The instance holds its own reference, so the load handle is released.
                    Addressables.Release(loadOp);
                    _singlePlayerCar = op.Result;

                    _singlePlayerCar.transform.SetPositionAndRotation(_singleCarTransformPosition, _singleCarTransformRotation);
                    _singlePlayerCar.tag = "Player";

                    _singlePlayerCar.GetComponent<RCC_CarControllerV3>().canControl = true;

                    CanResetCar = false;

                    SetPlayerCarFieldToScripts();
                };
            };
        }
        //MULTIPLAYER
        else if (GameManager.SingleMultiPref == GameProperties.MultiPlayer && PhotonNetwork.IsConnectedAndReady)
        {
            _multiplayerCar = PhotonNetwork.Instantiate(GameProperties.PlayerCars[_selectedCarIndex], _lastKnownPos, _lastKnownRot);
            _multiplayerCar.GetComponent<RCC_CarControllerV3>().canControl = true;
            _multiplayerCar.tag = "Player";

            CanResetCar = false;

            SetPlayerCarFieldToScripts();
        }
        
    }

    ///<summary>Pass playerCar's scripts refs to other scripts.These scripts are not Photon scripts.</summary>
    private void SetPlayerCarFieldToScripts()
    {
        //SINGLE PLAYER MODE
        if (GameManager.SingleMultiPref == GameProperties.SinglePlayer)
        {
            PlayerCar = _singlePlayerCar;
            _rccCamera.SetPlayerCar(_singlePlayerCar);
            _rccDashboardInputs.rcc_CarControllerV3 = _singlePlayerCar.GetComponent<RCC_CarControllerV3>();
            _rcc_CustomizerExample.rcc_CarControllerV3 = _singlePlayerCar.GetComponent<RCC_CarControllerV3>();
            _rcc_CustomizerExample.CheckUIs();
        }
        //MULTIPLAYER MODE
        else if (GameManager.SingleMultiPref == GameProperties.MultiPlayer && PhotonNetwork.IsConnectedAndReady)
        {
            PlayerCar = _multiplayerCar;
            _rccCamera.SetPlayerCar(_multiplayerCar);
            _rccDashboardInputs.rcc_CarControllerV3 = _multiplayerCar.GetComponent<RCC_CarControllerV3>();
            _rcc_CustomizerExample.rcc_CarControllerV3 = _multiplayerCar.GetComponent<RCC_CarControllerV3>();
            _rcc_CustomizerExample.CheckUIs();
        }

        // Listeners are notified before the rear view camera is looked up and before the player
        // list is refreshed.
        OnPlayerCarUpdate?.Invoke();                 //Invoking OnPlayerCarUpdate event

        GetRearViewCamera();                         //Here we catch Car's specific Rear View Camera script

        UpdatePlayerListEntries();
    }

    private void GetRearViewCamera()
    {
        if (!PlayerCar)
        {
            return;
        }
        // Looks up a child named exactly "Rear View Camera" on the spawned car.
        RearViewCamera = PlayerCar.transform.Find("Rear View Camera");
        // The color effect is on only at graphics quality level 0.
        if (GameManager.GraphicsQualityLevel == 0)
        {
           RearViewCamera.GetComponent<AmplifyColorEffect>().enabled = true;
        }
        else
        {
            RearViewCamera.GetComponent<AmplifyColorEffect>().enabled = false;
        }
    }

    private void SetCanResetCarTrue()
    {
        CanResetCar = true;
    }

    private void Update()
    {
        //Reseting car via 'r' key and from options screen ResetOrSpawnCar button (as replacement for mobile device).
         if (Input.GetKeyUp(KeyCode.R))
         {
             // The customizer event fires before the reset so the customizer camera and UI are
             // restored first.
             if (RCC_Customization.InCustomizeMode)          
             {             
                 //Reset customizer cam and ui elements:
                
                OnResetCarFromCustomizationMode?.Invoke();          

                 ResetOrSpawnCar();
             }
             else
             {
                 ResetOrSpawnCar();
             }
         }

         //Reseting car to start position via 'B' key and from options screen ResetOrSpawnCarToStart button.
         if (Input.GetKeyUp(KeyCode.B))
         {
             if (RCC_Customization.InCustomizeMode)
             {
                 //Reset customizer cam and ui elements:
                
                 OnResetCarFromCustomizationMode?.Invoke();         

                 ResetOrSpawnCarToStart();
             }
             else
             {
                 ResetOrSpawnCarToStart();
             }
         }
    }

    private void UpdatePlayerListEntries()
    {
        foreach (Photon.Realtime.Player p in PhotonNetwork.PlayerListOthers)
        {
            string lowerCasedNickName = p.NickName.ToLower();
            // Entries are keyed by ActorNumber, so a renamed player is overwritten rather than
            // added twice. Names are stored lowercased, as the field requires.
            if (_playerListEntries.ContainsKey(p.ActorNumber))
            {
                _playerListEntries[p.ActorNumber] = lowerCasedNickName;
            }
            else
            {
                _playerListEntries.Add(p.ActorNumber, lowerCasedNickName);
            }
        }
    }

    public void ReturnToLobby()
    {
        RCC_Customization.SetCameraModeTPS();
        GameManager.RenderMirrorTex_Visible = false;

        _rcc_CustomizerExample.SetOptionsMenuMode(false);
        
        OnResetCarFromCustomizationMode?.Invoke();                 
        
        DestroyPlayerCar();
        // The flag ignores repeated clicks for 0.1 s. The lobby itself is loaded by OnLeftRoom
        // once leaving the room completes.
        if (!_backBtnClicked)
        {
            _backBtnClicked = true;

            //We gave 0.04f sec of delay because of destroy time in case of Multiplayer mode.
            Invoke("LeaveScene", 0.04f);
            Invoke("ResetBackBtnClicked", 0.1f);
        }
    }

    private void LeaveScene()
    {
        // When not in a room, nothing happens here and no scene change follows from this call.
        if (PhotonNetwork.InRoom)
        {
            PhotonNetwork.LeaveRoom();
        }
    }
    public void Call_LoadLevel_CarShowroom()
    {
        RCC_Customization.SetCameraModeTPS();
        GameManager.RenderMirrorTex_Visible = false;

        _rcc_CustomizerExample.SetOptionsMenuMode(false);

        OnResetCarFromCustomizationMode?.Invoke();

        DestroyPlayerCar();
        // Same repeat-click guard as ReturnToLobby. The car is destroyed before the 0.04 s delayed
        // scene load.
        if (!_backBtnClicked)
        {
            _backBtnClicked = true;
            Invoke("LoadLevel_CarShowroom", 0.04f);
            Invoke("ResetBackBtnClicked", 0.1f);
        }
    }

    private void LoadLevel_CarShowroom()
    {
        SceneManager.LoadScene(GameProperties.CarShowroom_Scene_Name);
    }

    private void ResetBackBtnClicked()
    {
        _backBtnClicked = false;
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        UpdatePlayerListEntries();
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        // The refresh below only adds or updates entries, so the player who left is removed first.
        _playerListEntries.Remove(otherPlayer.ActorNumber);
        UpdatePlayerListEntries();
    }

    public override void OnLeftRoom()
    {
        base.OnLeftRoom();
        SceneManager.LoadScene(GameProperties.Lobby_Scene_Name);
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        base.OnDisconnected(cause);
        // Flags the lobby menu when the disconnect followed an attempt to join a specific room.
        if (_networkingClient.LastJoinType == JoinType.JoinRoom)
        {
            NetworkMenu.JoinRoomException = true;
        }
        SceneManager.LoadScene(GameProperties.Lobby_Scene_Name);
    }

    public void SetBehaviorTypeFromDropdown()
    {
        SetBehaviorType(_behaviorType.value);
    }

    private void SetBehaviorType(int index)
    {
        SelectBehavior(index);
        // The choice is saved here but only applied to the car when InitBehavior runs.
        PlayerPrefs.SetInt(GamePrefs.CarBehaviorTypePref, index);
    }

    private void SelectBehavior(int index)
    {
        _selectedBehaviorIndex = index;
    }

    public void InitBehavior()
    {
        // Indices 0, 1 and 2 map to Racing, Drift and SemiArcade, and each one also saves the
        // choice and respawns the car in place. Any other index changes nothing.
        switch (_selectedBehaviorIndex)
        {
            case 0:
            RCC_Settings.Instance.behaviorType = RCC_Settings.BehaviorType.Racing;
            PlayerPrefs.SetInt(GamePrefs.CarBehaviorTypePref, 0);
            ResetOrSpawnCar();
            break;

            case 1:
            RCC_Settings.Instance.behaviorType = RCC_Settings.BehaviorType.Drift;
            PlayerPrefs.SetInt(GamePrefs.CarBehaviorTypePref, 1);
            ResetOrSpawnCar();
            break;

            case 2:
            RCC_Settings.Instance.behaviorType = RCC_Settings.BehaviorType.SemiArcade;
            PlayerPrefs.SetInt(GamePrefs.CarBehaviorTypePref, 2);
            ResetOrSpawnCar();
            break;
        }
    }

    //Moved to RCC_CustomizerExample script.
    void SetOptionsMenuMode()
    {
        RCC_Customization.SetOptionsMenuMode(true);
    }

    

    private void CarsInRoom()
    {
        
        if (!PhotonNetwork.IsConnectedAndReady)
        {
            return;
        }
        
        ///Removing double cars from scene.
        if (PhotonNetwork.InRoom)
        {
            
            //Caching scene
            GameObject[] gameObjects = _currentScene.GetRootGameObjects();

            List<RCC_CarControllerV3> carsSceneList = new List<RCC_CarControllerV3>();
            List<PhotonView> photonViewsCarSceneList = new List<PhotonView>();
            List<int> actorNRs = new List<int>();

            //Getting list of RCC_CarControllerV3 among root objects
            foreach (GameObject go in gameObjects)
            {
                if (go.TryGetComponent(out RCC_CarControllerV3 rccCar))
                {
                    carsSceneList.Add(rccCar);
                }
            }

            //Getting PhotonView of each RCC_CarControllerV3
            foreach (RCC_CarControllerV3 car in carsSceneList)
            {
                if (car.TryGetComponent(out PhotonView pV))
                {
                    photonViewsCarSceneList.Add(pV);
                    //Checking if there are some identical PhotonOwnerActorNr
                    actorNRs.Add(pV.OwnerActorNr);
                }
            }

            //These cars have same OwnerActorNrs: X, Y, Z...
            List<int> sameActorNrsList = actorNRs.GroupBy(x => x)
                                                .Where(g => g.Count() > 1)
                                                .Select(y => y.Key)
                                                .ToList();


            //Destroying last Client's car
            if (sameActorNrsList.Count() > 0)
            {
                foreach (int actorNr in sameActorNrsList)
                {
                    foreach (PhotonView pV in photonViewsCarSceneList)
                    {
                        //Each client in the room can destory this last car only...
                        //...but there are 2 cars with same OwnerActorNr(some bug causes this duplication)
                        //So, every copy but our PlayerCar will be destroyed!!
                        if (pV.OwnerActorNr == actorNr && pV.IsMine && pV.gameObject != PlayerCar)
                        {
                            // Every client runs this check, but only the owner's client passes
                            // IsMine, so each owner removes its own duplicates and keeps its PlayerCar.
                            // PhotonNetwork.Destroy then removes them on all clients.
                            PhotonNetwork.Destroy(pV);
                        }
                    }
                }
            }
        }
        
    }
}
