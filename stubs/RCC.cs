// Stand-in for Realistic Car Controller: plain classes that keep what they are told.
using UnityEngine;

public class RCC_CarControllerV3 : MonoBehaviour
{
    public bool canControl;
}

public class RCC_Camera : MonoBehaviour
{
    public GameObject PlayerCar;

    public void SetPlayerCar(GameObject car) => PlayerCar = car;
}

public class RCC_DashboardInputs : MonoBehaviour
{
    public RCC_CarControllerV3 rcc_CarControllerV3;
}

public class RCC_CustomizerExample : MonoBehaviour
{
    public RCC_CarControllerV3 rcc_CarControllerV3;
    public CanvasGroup RepairBtnCanvasGroup;

    // The repair button shows while there is a car to repair.
    public void CheckUIs() => RepairBtnCanvasGroup.alpha = rcc_CarControllerV3 ? 1 : 0;

    public void SetOptionsMenuMode(bool state) => RCC_Customization.SetOptionsMenuMode(state);
}

public static class RCC_Customization
{
    public static bool InCustomizeMode;
    public static bool OptionsMenuOpen;
    public static string CameraMode = "TPS";

    public static void SetCameraModeTPS() => CameraMode = "TPS";

    public static void SetOptionsMenuMode(bool state) => OptionsMenuOpen = state;
}

public class RCC_Settings
{
    public enum BehaviorType { Racing, Drift, SemiArcade }

    /// <summary>
    /// A plain object made here, whereas Realistic Car Controller loads its settings asset from
    /// Resources.
    /// </summary>
    public static RCC_Settings Instance { get; } = new RCC_Settings();

    public BehaviorType behaviorType;
}
