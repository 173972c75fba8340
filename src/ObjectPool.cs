/*
 * Keeps a list of instances of one prefab and reuses them: an object is free while it is inactive
 * in the hierarchy, and deactivating it returns it to the pool. InitPool must run before any other
 * call, since it creates the list with startCount objects. When no object is free, Obtain grows
 * the list only if expand is set. GetPoolSize can first drop entries whose objects were destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
    public bool isItemDestroy = false;
    public int startCount = 10;
    public bool expand = true;
    public GameObject pooledObject;
    public Transform parent;

    List<GameObject> pool;

    public void InitPool()
    {
        pool = new List<GameObject>();
        for (int i = 0; i < startCount; i++)
        {
            pool.Add(CreateObject());
        }
    }

    GameObject CreateObject()
    {
        GameObject obj = Instantiate(pooledObject);
        if (parent != null)
        {
            obj.transform.parent = parent;
        }

        return obj;
    }

    /// <summary>
    /// Returns an object that is still inactive; the caller must activate it, or the next call
    /// returns the same one.
    /// </summary>
    public GameObject Obtain()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            if (pool[i] != null && pool[i].activeInHierarchy == false)
            {
                return pool[i];
            }
        }

        if (!expand)
        {
            return null;
        }

        GameObject result = CreateObject();
        pool.Add(result);
        return result;
    }

    public void HandleCreateObjects(int totalAdd)
    {
        for (int i = 0; i < totalAdd; i++)
        {
            GameObject result = CreateObject();
            pool.Add(result);
        }
    }

    public int GetPoolSize()
    {
        if (isItemDestroy)
        {
            List<int> destroyIndexArr = new List<int>();
            for (int i = 0; i < pool.Count; i++)
            {
                if (pool[i] == null)
                {
                    destroyIndexArr.Add(i);
                }
            }

            // Removes entries from the highest index down so earlier indices stay valid.
            for (int i = destroyIndexArr.Count - 1; i >= 0; i--)
            {
                pool.RemoveAt(destroyIndexArr[i]);
            }
        }

        return pool.Count;
    }

    public void DisableAllItem()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            if (pool[i] != null)
                pool[i].SetActive(false);
        }
    }
}
