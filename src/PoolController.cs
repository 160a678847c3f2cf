/*
 * Pools copies of five prefabs, one list per PoolType, all parented under this object. Awake maps
 * each type to its serialized prefab and pre-creates _initialPoolSize inactive copies of each, and
 * GetPooledObject returns the first inactive copy in the list or instantiates another when none is
 * free. A copy is never removed from its list, and whether it is free is read only from
 * activeSelf. A caller must therefore activate what it gets before asking again, or the same copy
 * comes back twice.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps reusable copies of the spawned prefabs. A copy handed out stays in its pool; it is in use
/// while it is active.
/// </summary>
[DisallowMultipleComponent]
public class PoolController : MonoBehaviour
{
    public static PoolController Instance;

    [SerializeField] private GameObject _enemyPrefab;
    [SerializeField] private GameObject _coinPrefab;
    [SerializeField] private GameObject _powerUpPrefab;
    [SerializeField] private GameObject _specialGemPrefab;
    [SerializeField] private GameObject _textPrefab;
    [SerializeField] private int _initialPoolSize = 5;

    private readonly Dictionary<PoolType, GameObject> _prefabs = new Dictionary<PoolType, GameObject>();
    private readonly Dictionary<PoolType, List<GameObject>> _pools = new Dictionary<PoolType, List<GameObject>>();

    public enum PoolType
    {
        Enemy,
        Coin,
        PowerUp,
        SpecialGem,
        Text
    }

    private void Awake()
    {
        // The static holds the last PoolController to wake and is null before then.
        Instance = this;

        _prefabs[PoolType.Enemy] = _enemyPrefab;
        _prefabs[PoolType.Coin] = _coinPrefab;
        _prefabs[PoolType.PowerUp] = _powerUpPrefab;
        _prefabs[PoolType.SpecialGem] = _specialGemPrefab;
        _prefabs[PoolType.Text] = _textPrefab;

        foreach (PoolType type in _prefabs.Keys)
        {
            // Each type's list is made before its first copy, since CreatePooledObject adds to it.
            _pools[type] = new List<GameObject>();
            for (int i = 0; i < _initialPoolSize; i++)
            {
                CreatePooledObject(type);
            }
        }
    }

    /// <summary>
    /// Returns an inactive object of the type; the caller activates it. A new copy is made when
    /// all are in use.
    /// </summary>
    public GameObject GetPooledObject(PoolType type)
    {
        foreach (GameObject pooledObject in _pools[type])
        {
            if (!pooledObject.activeSelf)
            {
                return pooledObject;
            }
        }

        return CreatePooledObject(type);
    }

    public void ReturnPooledObject(PoolType type, GameObject pooledObject)
    {
        // The object stays in its pool's list; being inactive is what lets GetPooledObject hand it
        // out again.
        pooledObject.SetActive(false);
    }

    public void ReturnAllPooledObjects()
    {
        foreach (KeyValuePair<PoolType, List<GameObject>> pool in _pools)
        {
            foreach (GameObject pooledObject in pool.Value)
            {
                if (pooledObject.activeSelf)
                {
                    ReturnPooledObject(pool.Key, pooledObject);
                }
            }
        }
    }

    private GameObject CreatePooledObject(PoolType type)
    {
        GameObject pooledObject = Instantiate(_prefabs[type], transform);
        // Deactivated before it joins the list, so a fresh copy counts as free.
        pooledObject.SetActive(false);
        _pools[type].Add(pooledObject);
        return pooledObject;
    }
}
