/*
 * Keeps a pool of inactive copies of one prefab under this object, created in Start, and hands out
 * the first inactive one on request, adding a new copy when all are busy and growth is allowed.
 */
using System.Collections.Generic;
using UnityEngine;

public class NewObjectPoolerScript : MonoBehaviour {

	public GameObject pooledObject;
    public int pooledAmount = 1;
    public bool willGrow = true;

    protected List<GameObject> pooledObjects = new List<GameObject>();

    void Start()
    {
        for (int i = 0; i < pooledAmount; i++)
        {
            GameObject obj = Instantiate(pooledObject);
            obj.transform.SetParent(this.transform);
            obj.SetActive(false);
            pooledObjects.Add(obj);
        }
    }


    /// <summary>
    /// Returns a gameobject that is inactive so you can call a function on this
    /// gameobject and activate it
    /// </summary>
    public GameObject GetPooledObject()
    {
        for (int i = 0; i < pooledObjects.Count; i++)
        {
            // An object counts as free only while inactive; the caller must activate it, and
            // deactivating it returns it to the pool.
            if (!pooledObjects[i].activeInHierarchy)
            {
                return pooledObjects[i];
            }
        }

        if (willGrow)
        {
            GameObject obj = Instantiate(pooledObject);
            obj.transform.SetParent(this.transform);
            obj.SetActive(false);
            pooledObjects.Add(obj);
            return obj;
        }

        return null;
    }

   
}
