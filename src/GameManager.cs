/// <summary>Game-wide state that the menus set and the driving scenes read.</summary>
public static class GameManager
{
    public static int SingleMultiPref = GameProperties.SinglePlayer;                                       //GameProperties.SinglePlayer or MultiPlayer, as the menus chose.
    public static bool MapCamViewActive;
    public static int GraphicsQualityLevel;
    public static bool RenderMirrorTex_Visible;
}
