/*
 * Keeps a set of inactive copies of a prefab under a shared scene object, built on the first Pool
 * access or at Start, whichever comes first. Initialize fills it with poolSize instances. Derived
 * pools call DoInstantiate and AddCoroutine to grow it on demand.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System.Linq;

namespace midafen.braneria.ClimberGame
{
	//********************
	// ObjectPoolBase
	//********************
	
	public class ObjectPoolBase : MonoBehaviour
	{
		/// <summary>
		/// This is the name of the one parent object shared by every pool's instances; Initialize
		/// reuses it if it already exists.
		/// </summary>
		public static readonly string folderName = "_ObjectPools";
		
		// instance of PoolablePrefab
		public PoolableGameObject poolablePrefab;
		public string poolName;
		public int 	poolSize;
		public bool debugMe;
		
		private 	 bool 		_isParticleSystem = false;
		private 	 HashSet<PoolableGameObject> _pool;
		private 	 GameObject _folder;
		
		public int	dbgAvailableInstance;
		
		public HashSet<PoolableGameObject> Pool
		{
			get {
				// If poolablePrefab is missing, _pool stays null, so each access retries
				// Initialize, logs again and returns null.
				if (_pool == null) {
					Initialize();
				}
				return _pool;
			}
		}
		
		public bool IsParticleSystem { 
			get {
				return _isParticleSystem;
			} 
			set {
				_isParticleSystem = value;
			}
		}
		
		void Start ()
		{
			// Pool may already have been built by an earlier access.
			if (_pool == null) {
				Initialize ();
			}
		}
		
		void Initialize ()
		{
			if ((_folder = GameObject.Find (folderName)) == null) {
				_folder = new GameObject (folderName);
			}
						
			if (poolablePrefab == null) {
				Debug.LogError (ClimberUtils.Txt ("PoolableGameObject is null."));
				return;
			}
			
			// _pool is assigned before the fill loop because Add reads Pool, which would otherwise
			// re-enter Initialize.
			_pool = new HashSet<PoolableGameObject> ();
			for (int i = 0; i < poolSize; ++i) {
				InstantiateAndAdd ();
			}
			
		}
		
		void Add (PoolableGameObject obj)
		{
			Pool.Add (obj);
		}
		
		void InstantiateAndAdd ()
		{
			Add (DoInstantiate());
		}

		/// <summary>
		/// New instances sit at the origin, inactive, under the shared folder; callers place and
		/// activate them.
		/// </summary>
		protected PoolableGameObject DoInstantiate()
		{
			PoolableGameObject p = 
				Instantiate (poolablePrefab, Vector3.zero, Quaternion.identity) as PoolableGameObject;
			p.gameObject.SetActive (false);
			p.transform.parent = _folder.transform;
			return p;
		}
		
		/// <summary>
		/// Add runs as soon as StartCoroutine begins, before the first yield.
		/// </summary>
		protected IEnumerator AddCoroutine(PoolableGameObject obj)
		{
			Add (obj);
			yield return null;
		}
		
		void Clean ()
		{
			foreach (var item in Pool) {
				Destroy (item);
			}
			Pool.Clear ();
		}
		
		void Update ()
		{
			if (debugMe == true) {
				// Pool.Count() counts every pooled item, active or not; no pool counts as none.
				dbgAvailableInstance = Pool?.Count() ?? 0;
			}
		}
		
	} // class ObjectPoolBase

	
	//*************************
	// PoolableGameObject
	//*************************
	
	public class PoolableGameObject : MonoBehaviour
	{
		/// <summary>
		/// This is an overridable hook that does nothing in this base.
		/// </summary>
		public virtual void ResetPoolObject()
		{
		}
	} // class PoolableGameObject

} // namespace
