// Stand-in for Addressables: assets registered by address and label, loaded and instantiated a frame later.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    public class AsyncOperationHandle<TObject> : IEnumerator
    {
        private Action<AsyncOperationHandle<TObject>> _completed;

        public AsyncOperationStatus Status { get; private set; }
        public TObject Result { get; private set; }
        public bool IsDone => Status != AsyncOperationStatus.None;
        object IEnumerator.Current => null;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (IsDone) value(this);
                else _completed += value;
            }
            remove => _completed -= value;
        }

        internal void Complete(bool succeeded, TObject result)
        {
            Status = succeeded ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            Result = result;
            _completed?.Invoke(this);
        }

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        private static readonly Dictionary<string, (Object asset, string[] labels)> Assets = new Dictionary<string, (Object, string[])>();
        private static readonly Dictionary<Object, int> Loaded = new Dictionary<Object, int>();
        private static readonly HashSet<GameObject> Instances = new HashSet<GameObject>();
        private static List<Action> _operations = new List<Action>();

        /// <summary>
        /// Stand-in only: what the addressable groups would hold.
        /// </summary>
        public static void Register(string address, Object asset, params string[] labels) => Assets[address] = (asset, labels);

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
            Operation(() => Assets.TryGetValue(key.ToString(), out var entry) && entry.asset is TObject asset ? new[] { Use(asset) } : null, r => r[0], key);

        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback) =>
            Operation(() =>
            {
                // Only labels are matched here, while Addressables also accepts an address as this
                // key.
                var found = Assets.Values.Where(e => e.labels.Contains(key.ToString())).Select(e => e.asset).OfType<TObject>().ToList();
                found.ForEach(a => callback?.Invoke(Use(a)));
                return found.Count > 0 ? found : null;
            }, r => (IList<TObject>)r, key);

        public static void Release<TObject>(TObject obj)
        {
            if (obj is Object asset && Loaded.TryGetValue(asset, out var count))
            {
                if (count > 1) Loaded[asset] = count - 1;
                else Loaded.Remove(asset);
            }
        }

        public static bool ReleaseInstance(GameObject instance)
        {
            if (!Instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }

        internal static AsyncOperationHandle<GameObject> InstantiateAsync(string key, Vector3 position, Quaternion rotation, Transform parent) =>
            Operation(() =>
            {
                if (!Assets.TryGetValue(key, out var entry) || !(entry.asset is GameObject prefab)) return null;
                var instance = Object.Instantiate(prefab, position, rotation);
                if (parent != null) instance.transform.SetParent(parent);
                Instances.Add(instance);
                return new[] { instance };
            }, r => r[0], key);

        private static T Use<T>(T asset)
        {
            if (asset is Object obj) Loaded[obj] = Loaded.TryGetValue(obj, out var count) ? count + 1 : 1;
            return asset;
        }

        private static AsyncOperationHandle<TResult> Operation<TFound, TResult>(Func<TFound> run, Func<TFound, TResult> result, object key) where TFound : class
        {
            var handle = new AsyncOperationHandle<TResult>();
            _operations.Add(() =>
            {
                var found = run();
                if (found == null) Debug.LogError($"InvalidKeyException: No Location found for Key={key}");
                handle.Complete(found != null, found == null ? default : result(found));
            });
            return handle;
        }

        internal static void CompleteOperations()
        {
            var due = _operations;
            _operations = new List<Action>();
            foreach (var operation in due)
            {
                try
                {
                    operation();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal static void Clear()
        {
            Assets.Clear();
            Loaded.Clear();
            Instances.Clear();
            _operations.Clear();
        }
    }

    public class AssetReference
    {
        private readonly string _address;

        /// <summary>
        /// The string is used as an address here; the real AssetReference takes an asset GUID.
        /// </summary>
        public AssetReference(string guid) => _address = guid;

        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null) =>
            Addressables.InstantiateAsync(_address, position, rotation, parent);
    }
}
