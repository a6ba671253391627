/*
 * Exercises the player-car spawner by building a DrivingScene, advancing the simulated engine in
 * seconds with Engine.Run, and inspecting the static spawned car, the scene's camera, dashboard
 * and customizer, the active scene and the network state. Key releases, GameServer joins, leaves
 * and drops, and direct spawner calls stand in for player and network input. Each test instance
 * subscribes to the spawner's static events and logs them in order, so tests can assert exactly
 * which notifications fired. Tests run one at a time because all of this state is static.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine's state is static: one test at a time, each from a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance per test and calls Dispose after it, so the handlers added in the
/// constructor are removed again; without that, handlers from earlier tests would stay attached to
/// the static events.
/// </summary>
public class SpawnTests : IDisposable
{
    /// <summary>
    /// Ordered log of spawner events, "car" for a car update and "customize" for a customize-mode
    /// reset; tests compare the whole sequence.
    /// </summary>
    readonly List<string> _events = new List<string>();
    /// <summary>
    /// Set only by Spawned; tests that call DrivingScene.Build themselves keep the scene in a local
    /// instead.
    /// </summary>
    DrivingScene _scene;

    public SpawnTests()
    {
        MCM_SpawnPlayerCar.OnPlayerCarUpdate += CarUpdated;
        MCM_SpawnPlayerCar.OnResetCarFromCustomizationMode += CustomizeReset;
    }

    public void Dispose()
    {
        MCM_SpawnPlayerCar.OnPlayerCarUpdate -= CarUpdated;
        MCM_SpawnPlayerCar.OnResetCarFromCustomizationMode -= CustomizeReset;
    }

    void CarUpdated() => _events.Add("car");
    void CustomizeReset() => _events.Add("customize");

    /// <summary>
    /// Read fresh on every use, so after a respawn it returns the new object; tests keep the old
    /// reference separately when they need to compare.
    /// </summary>
    static GameObject Car => MCM_SpawnPlayerCar.PlayerCar;
    static string ActiveScene => SceneManager.GetActiveScene().name;

    // Builds the scene and runs it until the car has spawned and resets are open.
    void Spawned(string sceneName, string mode)
    {
        _scene = DrivingScene.Build(sceneName, mode);
        // 1.1 seconds passes the first second after spawn in which resets are ignored, as
        // ResetWithinASecondOfSpawnDoesNothing shows with 0.4.
        Engine.Run(1.1);
        // Drops the spawn's own "car" event so tests see only the events their actions cause.
        _events.Clear();
    }

    /// <summary>
    /// Compares each axis to three decimal places, because rotated vectors and summed positions
    /// rarely match exactly as floats.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.Equal(expected.x, actual.x, 3);
        Assert.Equal(expected.y, actual.y, 3);
        Assert.Equal(expected.z, actual.z, 3);
    }

    [Fact]
    public void SinglePlayerSpawnLoadsSavedCarInStartBox()
    {
        DrivingScene scene = DrivingScene.Build(GameProperties.Scene2_Name, "single");
        // The pref is set after Build but before the first Run, so the car choice must be read
        // while the engine runs.
        PlayerPrefs.SetInt(GamePrefs.Selected_Car_Pref, 2);
        Engine.Run(1);

        Assert.Equal(GameProperties.PlayerCars[2], Car.name);
        Vector3 p = Car.transform.position;
        Assert.InRange(p.x, -110f, 0f);
        Assert.InRange(p.z, -90f, -30f);
        Assert.Equal(0.2f, p.y);
        // A forward of (1, 0, 0) means the car faces along +x.
        Near(new Vector3(1, 0, 0), Car.transform.forward);
        Assert.Equal("Player", Car.tag);
        Assert.True(Car.GetComponent<RCC_CarControllerV3>().canControl);
        Assert.Same(Car, scene.Camera.PlayerCar);
        Assert.Same(Car.GetComponent<RCC_CarControllerV3>(), scene.Dashboard.rcc_CarControllerV3);
        Assert.Same(Car.GetComponent<RCC_CarControllerV3>(), scene.Customizer.rcc_CarControllerV3);
        Assert.True(Car.transform.Find("Rear View Camera").GetComponent<AmplifyColorEffect>().enabled);
        // No Spawned call here, so the log still holds the spawn's event: exactly one.
        Assert.Equal(new[] { "car" }, _events);
    }

    [Fact]
    public void RearViewColorEffectIsOffAboveQualityZero()
    {
        DrivingScene.Build(GameProperties.Scene1_Name, "single");
        // Quality 1 turns the rear-view colour effect off, while the previous test shows it on at
        // the default level.
        GameManager.GraphicsQualityLevel = 1;
        Engine.Run(1);

        Assert.False(Car.transform.Find("Rear View Camera").GetComponent<AmplifyColorEffect>().enabled);
    }

    [Fact]
    public void MultiplayerSpawnIsANetworkCarOwnedByThisClient()
    {
        Spawned(GameProperties.Scene1_Name, "multi");

        Assert.Equal(PhotonNetwork.LocalPlayer.ActorNumber, Car.GetComponent<PhotonView>().OwnerActorNr);
        Assert.InRange(Car.transform.position.x, -930f, -600f);
        Assert.InRange(Car.transform.position.z, -197f, -2f);
        Assert.Equal("Player", Car.tag);
        Assert.Same(Car, _scene.Camera.PlayerCar);
    }

    [Fact]
    public void MultiplayerWithoutConnectionLoadsLobby()
    {
        DrivingScene.Build(GameProperties.Scene1_Name, "multi-unconnected");
        Engine.Run(1);

        Assert.Equal(GameProperties.Lobby_Scene_Name, ActiveScene);
        // Unity's GameObject bool conversion is false for null or destroyed objects, so this
        // checks that no car exists.
        Assert.False(Car);
    }

    [Fact]
    public void ResetKeepsATiltedUprightCarInPlace()
    {
        Spawned(GameProperties.Scene1_Name, "single");
        Car.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 20));
        Transform old = Car.transform;
        // For Euler (0, 90, 20) the up vector is about (0, 0.94, 0.34), so the reset car should
        // sit about 0.14 higher and 0.34 further along z.
        Vector3 expected = old.position + old.up - new Vector3(0, 0.8f, 0);
        Quaternion rotation = old.rotation;

        // Resets fire on key release, not on press.
        Engine.ReleaseKey(KeyCode.R);
        Engine.Run(0.1);

        // The old transform is destroyed, so the reset replaces the car object instead of moving
        // it.
        Assert.False(old);
        Near(expected, Car.transform.position);
        Assert.Equal(rotation, Car.transform.rotation);
    }

    [Fact]
    public void ResetOfUpsideDownCarKeepsHeadingAndDropsRoll()
    {
        Spawned(GameProperties.Scene3_Name, "single");
        Vector3 position = Car.transform.position;
        // A 180-degree roll leaves the car upside down; the reset keeps the 30-degree heading and
        // position but sets the car upright.
        Car.transform.rotation = Quaternion.Euler(new Vector3(0, 30, 180));

        Engine.ReleaseKey(KeyCode.R);
        Engine.Run(0.1);

        Near(position, Car.transform.position);
        Near(Quaternion.Euler(new Vector3(0, 30, 0)) * Vector3.forward, Car.transform.forward);
        Near(Vector3.up, Car.transform.up);
    }

    [Fact]
    public void ResetWithinASecondOfSpawnDoesNothing()
    {
        DrivingScene.Build(GameProperties.Scene1_Name, "single");
        // 0.4 seconds is still inside the first second, so the R release below is ignored.
        Engine.Run(0.4);
        GameObject car = Car;

        Engine.ReleaseKey(KeyCode.R);
        Engine.Run(0.1);

        Assert.True(car);
        Assert.Same(car, Car);
    }

    [Fact]
    public void ResetInCustomizeModeTellsTheCustomizerFirst()
    {
        Spawned(GameProperties.Scene1_Name, "single");
        RCC_Customization.InCustomizeMode = true;

        Engine.ReleaseKey(KeyCode.R);
        Engine.Run(0.1);

        // In customize mode the customizer is told first, followed by two car updates.
        Assert.Equal(new[] { "customize", "car", "car" }, _events);
    }

    [Fact]
    public void ResetToStartBringsTheCarBackInTheStartBox()
    {
        Spawned(GameProperties.Scene3_Name, "single");
        // Moved away from the start so the B reset has somewhere to bring it back from.
        Car.transform.position = new Vector3(0, 5, 0);

        Engine.ReleaseKey(KeyCode.B);
        Engine.Run(0.1);

        Assert.InRange(Car.transform.position.x, 529f, 612f);
        Assert.InRange(Car.transform.position.z, -3.2f, 2.82f);
        // In this scene the start box faces -x.
        Near(new Vector3(-1, 0, 0), Car.transform.forward);
    }

    [Fact]
    public void PlayersListFollowsPlayersEnteringAndLeaving()
    {
        DrivingScene.Build(GameProperties.Scene2_Name, "multi");
        GameServer.Enter(DrivingScene.RoomName, "Alice");
        Engine.Run(0.5);
        // Alice leaves before the next frame, so only the local player and bob are listed; names
        // appear lowercased with a leading space.
        GameServer.Enter(DrivingScene.RoomName, "BOB");
        GameServer.Leave(DrivingScene.RoomName, "Alice");
        Engine.Run(0.1);

        // The first drawn entry is skipped and not checked; the rest are the room header, a blank
        // line, the count and the players.
        Assert.Equal(new[] { "  " + DrivingScene.RoomName, "", "2 players in scene.", "You: Driver", " bob" }, GUILayout.Drawn.Skip(1));
    }

    [Fact]
    public void PlayersListIsNotDrawnOfflineOrWithMapView()
    {
        DrivingScene.Build(GameProperties.Scene2_Name, "single");
        Engine.Run(0.5);
        Assert.Empty(GUILayout.Drawn);

        DrivingScene.Build(GameProperties.Scene2_Name, "multi");
        // Same scene, now online, but with map view on the list is still hidden.
        GameManager.MapCamViewActive = true;
        Engine.Run(0.5);
        Assert.Empty(GUILayout.Drawn);
    }

    [Fact]
    public void ReturnToLobbyCleansUpLeavesTheRoomAndLoadsLobby()
    {
        Spawned(GameProperties.Scene1_Name, "multi");
        RCC_Customization.CameraMode = "FPS";
        GameManager.RenderMirrorTex_Visible = true;
        RCC_Customization.OptionsMenuOpen = true;

        // Cleanup happens during the call itself, while leaving the room and loading the lobby
        // happen later: still in the room at 0.02 s, out of it by 0.06 s.
        _scene.Spawner.ReturnToLobby();

        Assert.Equal("TPS", RCC_Customization.CameraMode);
        Assert.False(GameManager.RenderMirrorTex_Visible);
        Assert.False(RCC_Customization.OptionsMenuOpen);
        Assert.False(Car);
        Engine.Run(0.02);
        Assert.True(PhotonNetwork.InRoom);
        Engine.Run(0.04);
        Assert.False(PhotonNetwork.InRoom);
        Assert.Equal(GameProperties.Lobby_Scene_Name, ActiveScene);
    }

    [Fact]
    public void SecondBackClickWithinATenthIsIgnored()
    {
        Spawned(GameProperties.Scene1_Name, "single");

        _scene.Spawner.ReturnToLobby();
        Engine.Run(0.02);
        // Clicked 0.02 s after the first, within a tenth of a second.
        _scene.Spawner.ReturnToLobby();
        Engine.Run(0.02);

        // After both clicks no LeaveScene call is pending.
        Assert.False(_scene.Spawner.IsInvoking("LeaveScene"));
    }

    [Fact]
    public void CarShowroomCleansUpThenLoadsShowroom()
    {
        Spawned(GameProperties.Scene2_Name, "single");

        _scene.Spawner.Call_LoadLevel_CarShowroom();

        Assert.False(Car);
        Engine.Run(0.02);
        // The showroom loads after a delay, like the lobby: not yet at 0.02 s, done by 0.06 s.
        Assert.Equal(GameProperties.Scene2_Name, ActiveScene);
        Engine.Run(0.04);
        Assert.Equal(GameProperties.CarShowroom_Scene_Name, ActiveScene);
    }

    [Fact]
    public void LostConnectionLoadsLobbyAndFlagsOnlyAJoinedRoom()
    {
        // Runs once for a joined room and once for a created one; the last Build argument selects
        // which.
        foreach (bool created in new[] { false, true })
        {
            DrivingScene.Build(GameProperties.Scene1_Name, "multi", created);
            Engine.Run(1);

            GameServer.Drop();
            Engine.Run(0.02);

            // Only the joined-room case sets the join exception flag; both return to the lobby.
            Assert.Equal(!created, NetworkMenu.JoinRoomException);
            Assert.Equal(GameProperties.Lobby_Scene_Name, ActiveScene);
        }
    }

    [Fact]
    public void BehaviorTypeIsShownSavedSetAndRespawnsTheCar()
    {
        DrivingScene scene = DrivingScene.Build(GameProperties.Scene1_Name, "single");
        PlayerPrefs.SetInt(GamePrefs.CarBehaviorTypePref, 2);
        Engine.Run(1.1);
        // The saved pref 2 is shown in the dropdown after spawn.
        Assert.Equal(2, scene.BehaviorType.value);
        GameObject old = Car;

        scene.BehaviorType.value = 1;
        // Changing the dropdown saves the pref at once, before InitBehavior runs.
        Assert.Equal(1, PlayerPrefs.GetInt(GamePrefs.CarBehaviorTypePref));
        scene.Spawner.InitBehavior();
        Engine.Run(0.1);

        // Index 1 maps to Drift; the car is then respawned 0.2 higher than the old one.
        Assert.Equal(RCC_Settings.BehaviorType.Drift, RCC_Settings.Instance.behaviorType);
        Assert.False(old);
        Near(old.transform.position + new Vector3(0, 0.2f, 0), Car.transform.position);
    }

    [Fact]
    public void BehaviorIndexOutsideTheTypesChangesNothing()
    {
        Spawned(GameProperties.Scene1_Name, "single");
        RCC_Settings.Instance.behaviorType = RCC_Settings.BehaviorType.SemiArcade;
        GameObject car = Car;

        // 3 is past the last behavior index, so neither the setting nor the car changes.
        _scene.BehaviorType.value = 3;
        _scene.Spawner.InitBehavior();
        Engine.Run(0.1);

        Assert.Equal(RCC_Settings.BehaviorType.SemiArcade, RCC_Settings.Instance.behaviorType);
        Assert.Same(car, Car);
    }

    [Fact]
    public void DuplicateOfOwnCarIsDestroyedAndPlayerCarKept()
    {
        Spawned(GameProperties.Scene1_Name, "multi");
        GameObject car = Car;
        int me = PhotonNetwork.LocalPlayer.ActorNumber;
        // A second network car with the same owner and name, as if the spawn had run twice.
        GameObject duplicate = GameServer.Instantiate(me, car.name, new Vector3(0, 0.2f, 0), Quaternion.identity);

        Engine.Run(3);

        Assert.False(duplicate);
        Assert.True(car);
        Assert.Same(car, Car);
        Assert.Same(car, _scene.Camera.PlayerCar);
        // Exactly one root object in the scene is owned by this client once the duplicate is gone.
        Assert.Single(SceneManager.GetActiveScene().GetRootGameObjects(), go => go.GetComponent<PhotonView>()?.OwnerActorNr == me);
    }

    [Fact]
    public void DestroyPlayerCarReleasesItAndLetsGo()
    {
        Spawned(GameProperties.Scene1_Name, "single");
        GameObject car = Car;

        // Besides destroying the car, the camera, dashboard and customizer let go of it, the
        // repair button is hidden and one car update fires.
        _scene.Spawner.DestroyPlayerCar();

        Assert.False(car);
        Assert.Null(_scene.Camera.PlayerCar);
        Assert.Null(_scene.Dashboard.rcc_CarControllerV3);
        Assert.Null(_scene.Customizer.rcc_CarControllerV3);
        Assert.Equal(0, _scene.Customizer.RepairBtnCanvasGroup.alpha);
        Assert.Equal(new[] { "car" }, _events);

        // With no car, a reset brings none back.
        Engine.Run(1);
        // Called after a second has passed so the reset is not blocked by the spawn window; with
        // no car it spawns nothing.
        _scene.Spawner.ResetOrSpawnCar();
        Engine.Run(0.1);
        Assert.False(Car);
    }
}
