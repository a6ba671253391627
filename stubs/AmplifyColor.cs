// Stand-in for Amplify Color: the rear view camera's colour effect, a renderer effect that is only switched on or off.
public class AmplifyColorEffect : UnityEngine.Behaviour
{
}
