/*
 * Base for components that need one instance per type T, with two lazy accessors that each keep
 * their own cached instance and lock. Each accessor looks for an active T in the loaded scenes. If
 * it finds more than one, it logs an error and returns one of them. If it finds none, it creates a
 * new GameObject with T and marks it DontDestroyOnLoad. SingletonAcrossScenesInstance also marks a
 * found instance DontDestroyOnLoad and keeps working after OnApplicationQuit, while
 * SingletonInstance then returns null. Static fields belong to each closed type, so every T has
 * its own counter, cache and quitting flag.
 */
using UnityEngine;

namespace midafen.braneria.Common
{
	public abstract class SingletonMonoBehaviour<T> : MonoBehaviour
		where T : SingletonMonoBehaviour<T>
	{
		/// <summary>
		/// Set by DoInStart to the order in which this instance called it, 1 for the first; it
		/// stays 0 if DoInStart is never called.
		/// </summary>
		public int instanceId;

		/// <summary>
		/// Counts calls to DoInStart for this T and is never lowered, so a destroyed first instance
		/// does not let a later one become number 1.
		/// </summary>
		protected static int instanceCount = 0;

		/// <summary>
		/// Could be called on OnEnable of subclasses to smartly prevent 'accidental' double instances.
		/// </summary>
		protected void DoInStart()
		{
			instanceCount++;
			instanceId = instanceCount;

			// Only the component is destroyed; its GameObject and any other components on it
			// remain.
			if (instanceId != 1)
				Destroy(this);
		}


		/// <summary>
		/// Unity's overloaded == makes a destroyed instance compare equal to null, so the getter
		/// searches again after the cached one is destroyed.
		/// </summary>
		private static T _instance;

		private static object _lock1 = new object();

		public static T SingletonInstance
		{
			get
			{
				// Once the application quits this always returns null, which stops a new object
				// being made while the game quits.
				if (applicationIsQuitting)
				{
					Debug.LogWarning("SingletonMonoBehaviour: Instance '" + typeof(T) +
						"' already destroyed on application quit." +
						" Won't create again - returning null.");
					return null;
				}

				lock (_lock1)
				{
					if (_instance == null)
					{
						_instance = (T)FindObjectOfType(typeof(T));

						// When duplicates exist, the found instance is returned without being
						// marked DontDestroyOnLoad, and the error is logged again on later reads
						// because the cache stays filled with that instance.
						if (FindObjectsOfType(typeof(T)).Length > 1)
						{
							Debug.LogError("SingletonMonoBehaviour: Something went really wrong " +
								" - there should never be more than 1 singleton of '" + typeof(T) + "'.");
							return _instance;
						}

						if (_instance == null)
						{
							GameObject singleton = new GameObject();
							_instance = singleton.AddComponent<T>();
							singleton.name = "(singleton) " + typeof(T).ToString();

							DontDestroyOnLoad(singleton);

							Debug.LogWarning("SingletonMonoBehaviour: An instance of " + typeof(T) +
								" is needed in the scene, so '" + singleton +
								"' was created with DontDestroyOnLoad.. Shouldn't be here more than once per object type.");
						}
					}

					return _instance;
				}
			}
		}

		private static T _instanceAcrossScenes;
		private static object _lock2 = new object();

		public static T SingletonAcrossScenesInstance
		{
			get
			{
				lock (_lock2)
				{
					if (_instanceAcrossScenes == null)
					{
						_instanceAcrossScenes = (T)FindObjectOfType(typeof(T));

						if (FindObjectsOfType(typeof(T)).Length > 1)
						{
							Debug.LogError("SingletonMonoBehaviour (across scenes): Something went really wrong " +
								" - there should never be more than 1 singleton of '" + typeof(T) + "'.");
							return _instanceAcrossScenes;
						}

						if (_instanceAcrossScenes == null)
						{
							GameObject singleton = new GameObject();
							_instanceAcrossScenes = singleton.AddComponent<T>();
							singleton.name = "(singleton across scene) " + typeof(T).ToString();

							// Both the component and its new GameObject are passed so the created
							// singleton survives later scene loads.
							DontDestroyOnLoad(_instanceAcrossScenes);
							DontDestroyOnLoad(singleton);

							Debug.LogWarning("SingletonMonoBehaviour (across scenes): An instance of " + typeof(T) +
								" is needed in the scene, so '" + singleton +
								"' was created with DontDestroyOnLoad. Shouldn't be here more than once per object type.");
						}
						else
						{
							// An instance already in the scene is also kept across later scene
							// loads once it is first read here.
							DontDestroyOnLoad(_instanceAcrossScenes);
						}
					}

					return _instanceAcrossScenes;
				}
			}
		}

		/// <summary>
		/// Static per T and never cleared in code, so after any T instance sees OnApplicationQuit,
		/// SingletonInstance returns null for that T for the rest of the run.
		/// </summary>
		private static bool applicationIsQuitting = false;

		/// <summary>
		/// Set only when the application quits; a duplicate destroying itself or a scene unload
		/// leaves it clear.
		/// </summary>
		public void OnApplicationQuit()
		{
			applicationIsQuitting = true;
		}
	}
}
