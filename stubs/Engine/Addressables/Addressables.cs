// Stand-in for the Addressables package: a key or an AssetReference loads a blank asset of the asked
// type; a key naming a game component type gives a prefab with that component; a key with a list of
// its own (Scene_List) gives that prefab or scene; an asset path names the prefab by its file's name.
// Completion comes on a later frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    /// <summary>The shared state of a load; handles are views of it.</summary>
    public class Load_Operation
    {
        public object Result;
        public float Progress;
        public bool Done;
        public bool Released;
        public event Action<Load_Operation> Finished;
        internal readonly TaskCompletionSource<object> Source = new TaskCompletionSource<object>();

        internal void Finish(object result)
        {
            Result = result;
            Progress = 1f;
            Done = true;
            Source.TrySetResult(result);
            Finished?.Invoke(this);
        }

        internal void WhenDone(Action action)
        {
            if (Done) action();
            else Finished += _ => action();
        }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal Load_Operation Op;
        internal AsyncOperationHandle(Load_Operation op) { Op = op; }
        public bool IsValid() => Op != null && !Op.Released;
        public bool IsDone => Op != null && Op.Done;
        public object Result => Op?.Result;
        public float PercentComplete => Op?.Progress ?? 0f;
        /// <summary>
        /// Status is None until the load is done and then Succeeded in this stub, and it never
        /// reports Failed. Addressables gives Failed for a load that fails.
        /// </summary>
        public AsyncOperationStatus Status => Op == null ? AsyncOperationStatus.None : Op.Done ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None;
        public event Action<AsyncOperationHandle> Completed
        {
            add { var self = this; Op.WhenDone(() => value(self)); }
            // Removing a Completed handler does nothing in this stub, so the handler still runs.
            // Addressables unsubscribes it.
            remove { }
        }
        public AsyncOperationHandle<T> Convert<T>() => new AsyncOperationHandle<T>(Op);
        public object Current => null;
        public bool MoveNext() => !IsDone;
        public void Reset() { }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal Load_Operation Op;
        internal AsyncOperationHandle(Load_Operation op) { Op = op; }
        public bool IsValid() => Op != null && !Op.Released;
        public bool IsDone => Op != null && Op.Done;
        public TObject Result => Op == null ? default : (TObject)Op.Result;
        public float PercentComplete => Op?.Progress ?? 0f;
        public AsyncOperationStatus Status => Op == null ? AsyncOperationStatus.None : Op.Done ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.None;
        public Task<TObject> Task
        {
            get { var op = Op; return op.Source.Task.ContinueWith(t => (TObject)t.Result); }
        }
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { var self = this; Op.WhenDone(() => value(self)); }
            remove { }
        }
        public object Current => null;
        public bool MoveNext() => !IsDone;
        public void Reset() { }
        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle(h.Op);
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public Scene Scene { get; internal set; }
        public AsyncOperation ActivateAsync() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        /// <summary>Whatever was loaded, by key, with the reason it was asked for (the player's show lists them).</summary>
        public static readonly List<string> Loaded = new List<string>();

        private static AsyncOperationHandle<T> Later<T>(Func<object> make)
        {
            var op = new Load_Operation();
            Scene_List.After(1, null, () => op.Finish(make()));
            return new AsyncOperationHandle<T>(op);
        }

        internal static object Make(Type type, string key)
        {
            Loaded.Add(key);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                // An address that is an asset path names the prefab by its file ("Assets/UI/Prize_Canvas.prefab").
                var name = key != null && key.Contains('/') ? System.IO.Path.GetFileNameWithoutExtension(key) : key;
                GameObject prefab;
                if (Scene_List.Has(key)) prefab = Scene_List.Build(key, true)[0];
                else if (Scene_List.Has(name)) prefab = Scene_List.Build(name, true)[0];
                else prefab = Scene_List.Prefab(Scene_List.FindType(name), name);
                return type == typeof(GameObject) ? (object)prefab : prefab.GetComponent(type);
            }
            return Assets.Blank(type, key);
        }

        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) => Later<T>(() => Make(typeof(T), key?.ToString()));

        /// <summary>
        /// Only one item, made from the key, is returned and passed to the callback. Addressables
        /// loads every asset that the key or label matches.
        /// </summary>
        public static AsyncOperationHandle<IList<T>> LoadAssetsAsync<T>(object key, Action<T> callback) =>
            Later<IList<T>>(() =>
            {
                var item = (T)Make(typeof(T), key?.ToString());
                callback?.Invoke(item);
                return new List<T> { item };
            });

        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false) =>
            Later<GameObject>(() => Object.Instantiate((GameObject)Make(typeof(GameObject), key?.ToString()), parent));

        /// <summary>
        /// activateOnLoad and priority are ignored, so the scene is always loaded and activated
        /// after LoadFrames frames. In Addressables, activateOnLoad false keeps the scene waiting
        /// for ActivateAsync.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode mode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            var op = new Load_Operation();
            var name = key?.ToString();
            Scene_List.After(Scene_List.LoadFrames, p => op.Progress = p, () =>
            {
                Loaded.Add(name);
                SceneManager.LoadScene(name, mode);
                op.Finish(new SceneInstance { Scene = SceneManager.GetActiveScene() });
            });
            return new AsyncOperationHandle<SceneInstance>(op);
        }

        /// <summary>
        /// Releasing here only marks the operation released, and nothing is unloaded. Addressables
        /// drops a reference count and may unload the asset.
        /// </summary>
        public static void Release<T>(T obj)
        {
            if (obj is AsyncOperationHandle h && h.Op != null) h.Op.Released = true;
        }

        public static void Release<T>(AsyncOperationHandle<T> handle) { if (handle.Op != null) handle.Op.Released = true; }

        /// <summary>
        /// This stub destroys any non-null object and returns true. Addressables returns false for
        /// an object it did not instantiate.
        /// </summary>
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null) return false;
            Object.Destroy(instance);
            return true;
        }

        public static bool ReleaseInstance(AsyncOperationHandle handle)
        {
            if (handle.Result is GameObject g) Object.Destroy(g);
            return true;
        }
    }

    [Serializable]
    public class AssetReference
    {
        private readonly string _key;
        private Load_Operation _op;

        public AssetReference() : this("") { }
        public AssetReference(string guid) { _key = guid ?? ""; }

        public object RuntimeKey => _key;
        /// <summary>
        /// Any non-empty key counts as valid here. Addressables also requires the key to parse as a
        /// GUID.
        /// </summary>
        public bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(_key);
        public string AssetGUID => _key;
        public bool IsDone => _op != null && _op.Done;
        public bool IsValid() => _op != null && !_op.Released;
        public Object Asset => _op?.Result as Object;
        public AsyncOperationHandle OperationHandle => new AsyncOperationHandle(_op);

        private AsyncOperationHandle<T> Keep<T>(AsyncOperationHandle<T> handle) { _op = handle.Op; return handle; }

        public AsyncOperationHandle<T> LoadAssetAsync<T>() => Keep(Addressables.LoadAssetAsync<T>(_key));
        public AsyncOperationHandle<SceneInstance> LoadSceneAsync(LoadSceneMode mode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100) =>
            Keep(Addressables.LoadSceneAsync(_key, mode, activateOnLoad, priority));
        public AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) =>
            Addressables.InstantiateAsync(_key, parent, instantiateInWorldSpace);
        public void ReleaseAsset()
        {
            if (_op != null) _op.Released = true;
            _op = null;
        }
        public void ReleaseInstance(GameObject instance) => Addressables.ReleaseInstance(instance);
        public override string ToString() => _key;
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
        public new AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }

    [Serializable]
    public class AssetReferenceSprite : AssetReferenceT<Sprite>
    {
        public AssetReferenceSprite(string guid) : base(guid) { }
    }

    [Serializable]
    public class AssetReferenceGameObject : AssetReferenceT<GameObject>
    {
        public AssetReferenceGameObject(string guid) : base(guid) { }
    }
}
