// Stand-in for Unity Addressables: every address loads a blank placeholder car (the prefabs are art),
// and each operation completes in the next frame.
using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        static readonly HashSet<GameObject> _tracked = new HashSet<GameObject>();

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object =>
            new AsyncOperationHandle<T>(() =>
            {
                // A prefab asset is in no scene.
                GameObject prefab = PlaceholderCar(key.ToString());
                SceneManagement.SceneManager.GetActiveScene()._objects.RemoveAll(go => go.transform.root == prefab.transform);
                return prefab as T;
            });

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent, bool instantiateInWorldSpace, bool trackHandle) =>
            new AsyncOperationHandle<GameObject>(() =>
            {
                GameObject car = PlaceholderCar(key.ToString());
                if (parent) car.transform.SetParent(parent);
                if (trackHandle) _tracked.Add(car);
                return car;
            });

        // Releasing a load handle unloads the asset it loaded.
        public static void Release<T>(AsyncOperationHandle<T> handle) => Object.Destroy(handle.Result as Object);

        // Only an instance made with a tracked handle can be released.
        public static bool ReleaseInstance(GameObject instance)
        {
            if (!_tracked.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }

        // The blank car that stands for every car prefab.
        internal static GameObject PlaceholderCar(string address)
        {
            GameObject car = new GameObject(address);
            car.AddComponent<RCC_CarControllerV3>();
            car.AddComponent<PhotonView>();
            GameObject rearView = new GameObject("Rear View Camera");
            rearView.transform.SetParent(car.transform);
            rearView.AddComponent<AmplifyColorEffect>();
            return car;
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public class AsyncOperationHandle<T>
    {
        readonly Func<T> _work;
        bool _done;

        public T Result { get; private set; }

        internal AsyncOperationHandle(Func<T> work) => _work = work;

        public event Action<AsyncOperationHandle<T>> Completed
        {
            add => Engine.Later(() =>
            {
                if (!_done) Result = _work();
                _done = true;
                value(this);
            });
            remove { }
        }
    }
}
