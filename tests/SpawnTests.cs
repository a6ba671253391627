using System;
using UnityEngine;
using Xunit;

// The engine's state is static: one test at a time, each from a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SpawnTests : IDisposable
{
    int _carUpdates;

    public SpawnTests() => MCM_SpawnPlayerCar.OnPlayerCarUpdate += CarUpdated;

    public void Dispose() => MCM_SpawnPlayerCar.OnPlayerCarUpdate -= CarUpdated;

    void CarUpdated() => _carUpdates++;

    static GameObject Car => MCM_SpawnPlayerCar.PlayerCar;

    [Fact]
    public void SinglePlayerSpawnLoadsSavedCarInStartBox()
    {
        DrivingScene scene = DrivingScene.Build(GameProperties.Scene2_Name, "single");
        PlayerPrefs.SetInt(GamePrefs.Selected_Car_Pref, 2);
        Engine.Run(1);

        Assert.Equal(GameProperties.PlayerCars[2], Car.name);
        Vector3 p = Car.transform.position;
        Assert.InRange(p.x, -110f, 0f);
        Assert.InRange(p.z, -90f, -30f);
        Assert.Equal(0.2f, p.y);
        Assert.Equal(1f, Car.transform.forward.x, 3);
        Assert.Equal("Player", Car.tag);
        Assert.True(Car.GetComponent<RCC_CarControllerV3>().canControl);
        Assert.Same(Car, scene.Camera.PlayerCar);
        Assert.Same(Car.GetComponent<RCC_CarControllerV3>(), scene.Dashboard.rcc_CarControllerV3);
        Assert.Same(Car.GetComponent<RCC_CarControllerV3>(), scene.Customizer.rcc_CarControllerV3);
        Assert.True(Car.transform.Find("Rear View Camera").GetComponent<AmplifyColorEffect>().enabled);
        Assert.Equal(1, _carUpdates);
    }
}
