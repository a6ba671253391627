/// <summary>PlayerPrefs keys.</summary>
public static class GamePrefs
{
    /// <summary>
    /// Index into GameProperties.PlayerCars, written by the car command.
    /// </summary>
    public const string Selected_Car_Pref = "Selected_Car_Pref";
    public const string CarBehaviorTypePref = "CarBehaviorTypePref";
}
