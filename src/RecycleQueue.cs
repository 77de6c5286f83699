using UnityEngine;
using System;


// When using this script, the items to be recycled MUST
// inherit from Recyclable.
// When using this script as a superclass, the subclass
// MUST call base.Awake() in the Awake() method for this
// script to recycle objects properly.
public class RecycleQueue<T> : MonoBehaviour
	where T : Recyclable
{
	public GameObject gameObjectContainer; // Optional game object to contain all recyclable objects in the hierarchy
	public GameObject spawnPrefab; // The prefab to be instantiated for recycling
	public int objectCount = 10; // The number of objects to recycle
	public Action<T> OnObjectRecycled; // Use this delegate to allow delegators to know when an object was recycled

	protected T[] recycleArr; // The array of recyclable objects
	protected int getIndex = 0;
	protected int spawnIndex = 0;


	protected virtual void Awake()
	{
		// Instantiate the recyclable objects
		recycleArr = new T[objectCount];
		for (int i = 0; i < recycleArr.Length; i++)
		{
			GameObject newSpawnPrefab = Instantiate( spawnPrefab, GHConst.POS_OFF_SCREEN, Quaternion.identity );

			// Set parents
			if (gameObjectContainer != null)
			{
				newSpawnPrefab.transform.SetParent(gameObjectContainer.transform);
				newSpawnPrefab.name = spawnPrefab.name + i;
			}

			T newRecyclableObj = newSpawnPrefab.GetComponent<T>();
			newRecyclableObj.OnRecycle += this.RecycledHandler;
			newRecyclableObj.Recycle(); // This will set the recyclable object in the recycle container
			recycleArr[i] = newRecyclableObj;
		}
	}

	public virtual T GetRecycled()
	{
		// Search the array from the index of the least recently fetched
		// recyclable object

		int n = 0;
		T newRecycledObj = null;
		for (; n < objectCount; n++)
		{
			int curIndex = (getIndex + n) % objectCount;
			if (recycleArr[curIndex].recycleState == Recyclable.RecycleState.Recycled)
			{
				newRecycledObj = recycleArr[curIndex];
				getIndex = curIndex;
                newRecycledObj.Spawn();
                return newRecycledObj;
			}
		}

		// Didn't find a recycled object (stack is as large as it can grow)
		if (newRecycledObj == null)
		{
			newRecycledObj = null;
            #if UNITY_EDITOR
			{
                Debug.LogError(gameObject.name + ": Couldn't find a recycled object, recycling the oldest!");
			}
            #endif
			//recycle least recently fetched
			int nextIndex = (getIndex + 1) % objectCount;
            newRecycledObj = recycleArr[nextIndex];
            newRecycledObj.Recycle();
            newRecycledObj.Spawn();
            getIndex = nextIndex;
            
		}
		return newRecycledObj;
	}

    public virtual T GetSpawned()
    {
        for (int n = 0; n < objectCount; n++)
        {
            int curIndex = (spawnIndex + n) % objectCount;
            if (recycleArr[curIndex].recycleState == Recyclable.RecycleState.Spawned)
            {
                spawnIndex = curIndex;
                return recycleArr[spawnIndex];
            }
        }
        return null;
    }
    /// <summary>
    /// Is really not random
    /// </summary>
    public virtual T GetRandomSpawned()
    {
        T item = null;
        spawnIndex = UnityEngine.Random.Range(0, recycleArr.Length);
        for (int n = 0; n < objectCount; n++)
        {
            int curIndex = (spawnIndex + n) % objectCount;
            if (recycleArr[curIndex].recycleState == Recyclable.RecycleState.Spawned)
            {
                spawnIndex = curIndex;
                item = recycleArr[spawnIndex];
                break;
            }
        }
        return item;
    }

    public void RecycleAll()
    {
        for (int n = 0; n < recycleArr.Length; n++)
        {
            if (recycleArr[n].recycleState != Recyclable.RecycleState.Recycled)
                recycleArr[n].Recycle();
        }
    }
          

	// Handles when recyclable objects are recycled
	private void RecycledHandler(Recyclable recycledObj)
	{
		if (OnObjectRecycled != null)
			OnObjectRecycled(recycledObj as T);
	}
}
