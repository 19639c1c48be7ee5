/*
 * Pools prefab instances by prefab name. Prefabs are first registered with one of the Load
 * overloads, then optionally pre-instantiated with PreAllocate. GetInstanceObject hands out a
 * pooled or new instance, and Destroy puts it back, inactive, under this object. Each registered
 * name has one prefab, one queue of idle instances and one list of handed-out ones. Every lookup
 * goes through the object's name, so instances must keep the name the pool gives them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CacheManager : Beltelio.Singleton<CacheManager>
{
    private Dictionary<string, List<GameObject>> _workingObjects;
    private Dictionary<string, Queue<GameObject>> _usableObjects;
    private Dictionary<string, GameObject> _namePrefabs;

    private List<string> registeredPaths;

    private Transform _parent;

    public Dictionary<string, List<GameObject>> WorkingObjects
    {
        get { return _workingObjects; }
    }

    public Dictionary<string, GameObject> NamePrefabs
    {
        get { return _namePrefabs; }
    }

    /// <summary>
    /// All dictionaries are created here, so no other member may be used before Awake has run.
    /// </summary>
    void Awake()
    {
        _parent = transform;
        _workingObjects = new Dictionary<string, List<GameObject>>();
        _namePrefabs = new Dictionary<string, GameObject>();
        _usableObjects = new Dictionary<string, Queue<GameObject>>();
        registeredPaths = new List<string>();
    }

    // 원하는 경로의 모든 프리팹 로딩
    public void Load(string[] paths)
    {
        foreach (string path in paths)
        {
            // Each path is loaded once. When several paths hold prefabs with the same name, the
            // first one registered wins.
            if(registeredPaths.Contains(path) == false)
            {
                var resources = Resources.LoadAll(path, typeof(GameObject));
                foreach (GameObject go in resources)
                {
                    if (_namePrefabs.ContainsKey(go.name) == false)
                    {
                        _namePrefabs[go.name] = go;
                        _usableObjects.Add(go.name, new Queue<GameObject>());
                        _workingObjects.Add(go.name, new List<GameObject>());
                    }
                }
                registeredPaths.Add(path);
            }
        }
    }

    // 원하는 프리팹만 로딩
    public void Load(GameObject[] prefabs)
    {
        foreach (GameObject prefab in prefabs)
        {
            if (_namePrefabs.ContainsKey(prefab.name) == false)
            {
                _namePrefabs[prefab.name] = prefab;
                _usableObjects.Add(prefab.name, new Queue<GameObject>());
                _workingObjects.Add(prefab.name, new List<GameObject>());
            }
        }
    }

    //원하는 개수만큼 할당
    public void PreAllocate(Dictionary<string, int> objectQuantities)
    {
        foreach (var kvp in objectQuantities)
        {
            // Every key must already be registered by Load, otherwise the indexer throws
            // KeyNotFoundException.
            GameObject prefab = _namePrefabs[kvp.Key];
            for (int i = 0; i < kvp.Value; i++)
            {
                GameObject instantiatedObject = (GameObject)Instantiate(prefab);
                // Renaming drops the "(Clone)" suffix that Instantiate adds, so Destroy can find
                // the pool by go.name.
                instantiatedObject.name = prefab.name;
                instantiatedObject.transform.parent = _parent;
                instantiatedObject.SetActive(false);
                _usableObjects[prefab.name].Enqueue(instantiatedObject);
            }
        }
    }

    //원하는 오브젝트 가져옴
    public GameObject GetInstanceObject(string objectName)
    {
        GameObject prefab = _namePrefabs[objectName];

        GameObject instance = null;

        Queue<GameObject> queue = _usableObjects[prefab.name];
        if (queue.Count > 0)
        {
            instance = queue.Dequeue();
            instance.SetActive(true);
        }
        else
        {
            // A new instance stays active and sits at the scene root until the caller reparents
            // it. A reused one is still parented under this object.
            instance = (GameObject)Instantiate(prefab);
            instance.name = prefab.name;
        }

        _workingObjects[prefab.name].Add(instance);

        return instance;
    }

    //오브젝트 즉시 반환
    public void Destroy(GameObject go)
    {
        _workingObjects[go.name].Remove(go);
        _usableObjects[go.name].Enqueue(go);
        go.transform.parent = _parent;
        go.SetActive(false);
    }

    //딜레이 후 오브젝트 반환
    public void Destroy(GameObject go, float secondDelay)
    {
        StartCoroutine(DisableGameObject(go, secondDelay));
    }

    private IEnumerator DisableGameObject(GameObject go, float secondDelay)
    {
        yield return new WaitForSeconds(secondDelay);
        Destroy(go);
    }

    void OnApplicationQuit()
    {
    }

    public void Clear()
    {
        // Instances already created are not destroyed. registeredPaths is emptied too, so
        // Load(string[]) registers a path's prefabs again.
        _namePrefabs.Clear();
        _workingObjects.Clear();
        _usableObjects.Clear();
        registeredPaths.Clear();
    }
}
