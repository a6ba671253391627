/// <summary>Game modes, scene names and the player cars' addresses.</summary>
public static class GameProperties
{
    //Values of GameManager.SingleMultiPref
    public const int SinglePlayer = 0;
    public const int MultiPlayer = 1;

    //Scene names
    public const string Lobby_Scene_Name = "Lobby";
    public const string CarShowroom_Scene_Name = "CarShowroom";
    public const string Scene1_Name = "Scene1";
    public const string Scene2_Name = "Scene2";
    public const string Scene3_Name = "Scene3";

    //Car prefabs' addresses, indexed by the saved car choice
    public static readonly string[] PlayerCars = { "Car_Hatchback", "Car_Sedan", "Car_Coupe", "Car_Pickup" };
}
