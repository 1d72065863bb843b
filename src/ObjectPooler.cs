/*
 * Keeps named pools of inactive prefab instances loaded from Resources/ObjectPool, so objects are
 * reused instead of created each time. A group must be registered with AddNewGroupToPool before
 * GetPooledObject can serve it. GetPooledObject returns the first instance that is inactive in the
 * hierarchy. If none is free and WillGrow is set, it creates one more instance. Deactivating an
 * instance makes it available again. The single pooler is exposed through Instance, which is set
 * in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

public class ObjectPooler : MonoBehaviour
{
	public GameObject[ ] ObjectPrefabs;
	
	// Keep track of all our pooled objects
	private Dictionary<string, List<GameObject>> _pooledObjects;
	
	public bool WillGrow = true;
	private static ObjectPooler _objectPooler = null;
	public static ObjectPooler Instance
	{
		get { return _objectPooler; }
	}

	private void Awake( )
	{
		// A second pooler only logs an error, then replaces the first as Instance.
		if ( _objectPooler != null )
		{
			Debug.LogError( name + ": error: already initialized", this );
		}

		_objectPooler = this;
		_pooledObjects = new Dictionary<string, List<GameObject>>( );
		// Requires a scene object named ObjectPools; otherwise reading transform on the null
		// result throws.
		_objectPoolsParent = GameObject.Find( "ObjectPools" ).transform;
	}

	//-------------------------------------
	protected void OnDestroy( )
	{
		if ( _objectPooler != null )
		{
			_objectPooler = null;
		}
	}

	private Transform _objectPoolsParent;
	
	public void AddNewGroupToPool( string objectPoolGroupName, int poolAmount )
	{
		var tempListOfObjects = new List<GameObject>( );
		// A missing prefab returns early, and no pool is created for that group.
		GameObject prefab = Resources.Load( "ObjectPool/" + objectPoolGroupName ) as GameObject;
		if ( prefab == null )
		{
			return;
		}

		var newPool = new GameObject( objectPoolGroupName + "s" );
		newPool.transform.SetParent( _objectPoolsParent );
		
		for ( int i = 0; i < poolAmount; i++ )
		{
			var objectInstance = Instantiate( prefab );
			objectInstance.transform.SetParent( newPool.transform );
			objectInstance.SetActive( false );
			tempListOfObjects.Add( objectInstance );
		}		
		// Dictionary.Add throws if the same group name is registered twice.
		_pooledObjects.Add( objectPoolGroupName, tempListOfObjects );
	}

	//The GetPooledObject function returns an inactive Gameobject
	//that we can then use how we see fit (instantiate in the game world)
	public GameObject GetPooledObject( string objectPoolGroupName )
	{
		// An unregistered group yields null here, and the loop below then throws.
		List<GameObject> thisList = (from q in _pooledObjects
		                             where q.Key == objectPoolGroupName
		                             select q.Value).FirstOrDefault( );

		foreach ( GameObject go in thisList )
		{
			if ( !go.activeInHierarchy )
			{
				return go;
			}	
		}
		if ( WillGrow )
		{
			GameManager.Instance.PrintDebug( "#OBJECTPOOL# Pool " + objectPoolGroupName + " Had to grow. Size was set to " + thisList.Count );
			
			GameObject prefab = Resources.Load( "ObjectPool/" + objectPoolGroupName ) as GameObject;
			if ( prefab == null )
			{
				return null;
			}

			var objectInstance = Instantiate( prefab );
			// Grown instances go under the pools root, not under the group's own container object.
			objectInstance.transform.SetParent( _objectPoolsParent );
			objectInstance.SetActive( false );
			// Adding the new instance to the list lets later calls reuse it once it is inactive
			// again.
			thisList.Add( objectInstance );
			return objectInstance;
		}
		return null;
	}	
}
