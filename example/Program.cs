/*
 * Builds a driving scene from the scene name and mode on the command line, prints the spawner's
 * static events as they fire, and prints a state line. It then reads standard input one command
 * per line, runs it, and prints the state line again. An exception from a command is printed as an
 * error and the loop goes on. It returns 1 on bad arguments and 0 when input ends.
 */
using System;
using System.Globalization;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>The start: builds a driving scene, then runs commands from standard input (see README).</summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 2 || !new[] { "single", "multi", "multi-unconnected" }.Contains(args[1]))
        {
            Console.WriteLine("usage: SCENE single|multi|multi-unconnected");
            return 1;
        }
        DrivingScene scene = DrivingScene.Build(args[0], args[1]);
        MCM_SpawnPlayerCar.OnPlayerCarUpdate += () => Console.WriteLine("event OnPlayerCarUpdate");
        MCM_SpawnPlayerCar.OnResetCarFromCustomizationMode += () => Console.WriteLine("event OnResetCarFromCustomizationMode");
        Console.WriteLine(State(scene));

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splits at the first run of spaces only, so "click Foo Bar" gives the argument "Foo
            // Bar". A blank line gives no words and is skipped.
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string arg = words.Length > 1 ? words[1] : "";
            try
            {
                Run(scene, words[0], arg);
            }
            catch (Exception e)
            {
                // Reflection calls (click, and Update or OnGUI run during wait) wrap the thrown
                // exception, so the inner message is the useful one.
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Console.WriteLine(State(scene));
        }
        return 0;
    }

    static void Run(DrivingScene scene, string command, string arg)
    {
        switch (command)
        {
            // Runs Math.Round(seconds / 0.02) frames: "wait 1" runs 50, and "wait 0.01" runs none,
            // since 0.5 rounds to even 0.
            case "wait": Engine.Run(double.Parse(arg, CultureInfo.InvariantCulture)); break;
            // Only queues the release. GetKeyUp sees it during the next frame alone, so a wait
            // must follow.
            case "key": Engine.ReleaseKey(Enum.Parse<KeyCode>(arg)); break;
            // Calls a public parameterless spawner method by name. An unknown name makes GetMethod
            // return null, which throws and is reported as an error.
            case "click": typeof(MCM_SpawnPlayerCar).GetMethod(arg).Invoke(scene.Spawner, null); break;
            case "dropdown": scene.BehaviorType.value = int.Parse(arg); break;
            case "car": PlayerPrefs.SetInt(GamePrefs.Selected_Car_Pref, int.Parse(arg)); break;
            case "quality": GameManager.GraphicsQualityLevel = int.Parse(arg); break;
            case "map": GameManager.MapCamViewActive = arg == "on"; break;
            case "customize": RCC_Customization.InCustomizeMode = arg == "on"; break;
            // The argument is the other player's nickname. Leave removes the first player with
            // that name and throws if there is none.
            case "join": GameServer.Enter(DrivingScene.RoomName, arg); break;
            case "leave": GameServer.Leave(DrivingScene.RoomName, arg); break;
            case "netcar":
                // The argument is the owning actor number. The car comes from the saved choice, so
                // a car index outside PlayerCars throws here.
                GameServer.Instantiate(int.Parse(arg), GameProperties.PlayerCars[PlayerPrefs.GetInt(GamePrefs.Selected_Car_Pref)], new Vector3(0, 0.2f, 0), Quaternion.identity);
                break;
            case "flip":
                Transform car = MCM_SpawnPlayerCar.PlayerCar.transform;
                // Turns the car 180° about its own forward axis: from identity, up (0,1,0) becomes
                // (0,-1,0) and forward stays (0,0,1).
                car.rotation = car.rotation * Quaternion.Euler(new Vector3(0, 0, 180));
                break;
            case "disconnect": GameServer.Drop(); break;
            case "gui": GUILayout.Drawn.ForEach(l => Console.WriteLine("gui: " + l)); break;
            default: throw new ArgumentException("unknown command " + command);
        }
    }

    static string State(DrivingScene scene)
    {
        GameObject car = MCM_SpawnPlayerCar.PlayerCar;
        // A live car must have a car controller and a "Rear View Camera" child with an
        // AmplifyColorEffect, or this line throws.
        string carState = !car ? "car=none" :
            $"car={car.name} pos={car.transform.position} up={car.transform.up} fwd={car.transform.forward} tag={car.tag} " +
            $"canControl={car.GetComponent<RCC_CarControllerV3>().canControl} rearFx={car.transform.Find("Rear View Camera").GetComponent<AmplifyColorEffect>().enabled}";
        // Lists every root object with a car controller as name:owner actor number. Each such
        // object also needs a PhotonView.
        string cars = string.Join(" ", SceneManager.GetActiveScene().GetRootGameObjects()
            .Where(go => go.GetComponent<RCC_CarControllerV3>() != null)
            .Select(go => go.name + ":" + go.GetComponent<PhotonView>().OwnerActorNr));
        return $"scene={SceneManager.GetActiveScene().name} {carState} canReset={MCM_SpawnPlayerCar.CanResetCar} " +
            $"dropdown={scene.BehaviorType.value} behavior={RCC_Settings.Instance.behaviorType} pref={PlayerPrefs.GetInt(GamePrefs.CarBehaviorTypePref, -1)} " +
            $"joinEx={NetworkMenu.JoinRoomException} camera={Name(scene.Camera.PlayerCar)} dashboard={Name(scene.Dashboard.rcc_CarControllerV3)} " +
            $"customizer={Name(scene.Customizer.rcc_CarControllerV3)} repair={scene.Customizer.RepairBtnCanvasGroup.alpha} " +
            $"camMode={RCC_Customization.CameraMode} mirror={GameManager.RenderMirrorTex_Visible} options={RCC_Customization.OptionsMenuOpen} " +
            $"me={PhotonNetwork.LocalPlayer.ActorNumber} cars=[{cars}]";
    }

    /// <summary>
    /// Null and destroyed objects both print "none", through Unity's bool conversion.
    /// </summary>
    static string Name(UnityEngine.Object o) => o ? o.name : "none";
}
