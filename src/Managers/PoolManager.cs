/*
 * Pools prefabs loaded from Addressables with the "pool" label, keyed by asset name. Init must
 * finish as a coroutine before any lookup, because the pools are filled only after the load
 * succeeds. GetGameObject records which pool each handed-out object came from, and FreeGameObject
 * needs that record to return the object. Free objects wait inactive under one container that
 * persists across scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

namespace Managers
{
    public class PoolManager
    {
        private readonly Dictionary<string, Pooler> objectPools = new Dictionary<string, Pooler>();
        private readonly Dictionary<GameObject, Pooler> instantiatedObject2PoolerMapping = new Dictionary<GameObject, Pooler>();
        private GameObject poolContainer;

        public IEnumerator Init()
        {
            poolContainer = new GameObject("GameObjectPool");
            GameObject.DontDestroyOnLoad(poolContainer);

            var handle = Addressables.LoadAssetsAsync<GameObject>("pool", null);
            yield return handle;
            if (handle.Status == AsyncOperationStatus.Succeeded)
            {
                foreach (var go in handle.Result)
                {
                    // Two loaded assets with the same name make Add throw.
                    objectPools.Add(go.name, new Pooler(poolContainer.transform, go));
                }
            }
        }

        public T GetUnInstantiatedComponent<T>(string resKey) where T : MonoBehaviour
        {
            if (objectPools.TryGetValue(resKey, out var pooler))
            {
                // Returns the component on the prefab asset itself, not on an instance, so the
                // prefab's settings can be read without spawning it.
                return pooler.Origin.GetComponent<T>();
            }
            
            throw new SystemException("Invalid Search Key: " + resKey);
        }
        
        public GameObject GetGameObject(string resKey, Vector3 pos)
        {
            if (objectPools.TryGetValue(resKey, out var pooler))
            {
                var go = pooler.Get(pos);
                instantiatedObject2PoolerMapping.Add(go, pooler);
                return go;
            }
            
            throw new SystemException("Invalid Search Key: " + resKey);
        }

        public void FreeGameObject(GameObject go)
        {
            // Objects that were not obtained through GetGameObject, or were already freed, throw.
            if (instantiatedObject2PoolerMapping.TryGetValue(go, out var pooler))
            {
                instantiatedObject2PoolerMapping.Remove(go);
                pooler.Free(go);
            }
            else
            {
                throw new SystemException("No Pooler Record Found for the GameObject: " + go.name);
            }
        }

        public bool IsObjectInPool(GameObject go)
        {
            return instantiatedObject2PoolerMapping.ContainsKey(go);
        }
        
        private class Pooler
        {
            private readonly Stack<GameObject> freeInstances;
            private readonly GameObject originObj;
            private readonly Transform defaultRoot;

            public GameObject Origin => originObj;
        
            /// <summary>
            /// Pre-creates initialSize inactive instances, one by default, named like the prefab.
            /// </summary>
            public Pooler(Transform defaultRoot, GameObject original, int initialSize = 1)
            {
                originObj = original;
                freeInstances = new Stack<GameObject>(initialSize);
                this.defaultRoot = defaultRoot;
                for (var i = 0; i < initialSize; i++)
                {
                    var obj = GameObject.Instantiate(original);
                    obj.name = original.name;
                    obj.SetActive(false);
                    obj.transform.SetParent(defaultRoot);
                    freeInstances.Push(obj);
                }
            }

            public GameObject Get(Vector3 pos)
            {
                // Reuses the most recently freed instance. A fresh Instantiate keeps Unity's
                // "(Clone)" name, unlike the pre-created ones.
                var obj = freeInstances.Count > 0 ? freeInstances.Pop() : GameObject.Instantiate(originObj);
                // Leaves the container that survives scene loads, so it goes with the current scene.
                obj.transform.SetParent(null);
                SceneManager.MoveGameObjectToScene(obj, SceneManager.GetActiveScene());
                obj.transform.position = pos;
                // Resets rotation, while other component state is left as it was when the instance
                // was freed.
                obj.transform.rotation = Quaternion.identity;
                obj.SetActive(true);
                return obj;
            }

            public void Free(GameObject obj)
            {
                // Going back under the persistent container keeps the instance from being
                // destroyed by a scene load.
                obj.transform.SetParent(defaultRoot);
                obj.SetActive(false);
                freeInstances.Push(obj);
            }
        }
    }
}
