using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	/**
	 * This class setup the game condition for each level.
	 * You can modify game setting in this class instead of the scene objects.
	 * You can have multiple setting.
	 * Activate/deactive objects in this.gameLevelSettings.additionalActivateObjects and
	 * this.gameLevelSettings.additionalDeactivateObjects after the initialization of scene.
	 * Level difficulty is from level chooser.
	 * currentDifficultyIndex is 0 initially.
	 * This class must be first script to execute in each scene.
	 */
	public class DifficultySetupBase : MonoBehaviour
	{
		/*
		 * Setup each difficulty
		 */
		[System.Serializable]
		public class DifficultySetting
		{
			public HoldController    leftHandInitHold;
			public HoldController    rightHandInitHold;
			public string   name;
		
			public GameObject[] levelSpecificContainers;
			public ClimberAnimationHandler.CLIMBER_ANIM_TYPE 	finalAnimType;
			public float    timeLimitSec;
			public int      initHealth;
			public int      initAmmo;
			public int		gameHeight;

			public GameObject[] additionalActivateObjects;
			public GameObject[] additionalDeactivateObjects;
		} // End of DifficultySetting

		private int _difficultyIndex;
		public int currentDifficultyIndex;
		public DifficultySetting[] gameLevelSettings;

		private List<GameObject> _levelSpecificObjects;

		private ClimberPoser    _poser;
		GameObject _gameController;

		/// <summary>
		/// Runs in Awake so every level-specific object is hidden before any other script's Start
		/// sees it.
		/// </summary>
		void Awake ()
		{
			_levelSpecificObjects = new List<GameObject> ();

			// initially deactivate all objects 
			// after traverse all obejects in level
			foreach (var item in gameLevelSettings) {
				foreach (var container in item.levelSpecificContainers) {
					// Only the direct children of each container are collected; the containers
					// themselves stay active.
					foreach (Transform obj in container.transform) {
						_levelSpecificObjects.Add (obj.gameObject);
					}
				}
			}

			ActivateObjects (_levelSpecificObjects.ToArray (), false);
		}


		void Start ()
		{
			_gameController  = GameObject.FindGameObjectWithTag (ClimberGameTags.GAME_CONTROLLER);
			_difficultyIndex = ClimberUtils.MadLevelGetArgDifficultyIndex();
			currentDifficultyIndex = _difficultyIndex;

			ClimberUtils.AssertOnFalse(gameLevelSettings.Length > 0,
			                           "gameLevelSettings[] must have at least one element.",
			                           this);
			// Asserts on an index past the end; a negative index is not checked here.
			ClimberUtils.AssertOnTrue(gameLevelSettings.Length <= _difficultyIndex, 
			                          "_difficultyIndex=" + _difficultyIndex +
				                      " out of range (gameLevelSettings.Length=" + gameLevelSettings.Length + ").", 
			                          this);
			
			_poser  		 = GameObject.FindGameObjectWithTag (ClimberGameTags.GAME_CONTROLLER).GetComponent<ClimberPoserAccessor>().poser;
			
			// ApplySetting uses _poser, so it must be found before this call.
			ApplySetting (gameLevelSettings[_difficultyIndex]);
		}

		void ActivateObjects(GameObject[] gameObjects, bool activate)
		{
			foreach (var item in gameObjects) {
				if (item == null) {
					continue;
				}
				item.SetActive (activate);
			}
		}

		void ApplySetting (DifficultySetting setting)
		{
			/*
			 * deactivate all objects first
			 * then some object can be selectively activated in each level.
			 * "some object" is an object which is not placed in the level specific container.
			 * (eg. Climber Scene)
			 */
			ActivateObjects (_levelSpecificObjects.ToArray (), false);
			
			// additional deactivating objects. ex: BGM
			ActivateObjects (setting.additionalDeactivateObjects, false);

			// activate level specific container and the children that Awake deactivated
			ActivateObjects (setting.levelSpecificContainers, true);
			ActivateObjects (setting.levelSpecificContainers.SelectMany (c => c.transform.Cast<Transform> ()).Select (t => t.gameObject).ToArray (), true);

			// additinal activating objects. ex: BGM
			ActivateObjects (setting.additionalActivateObjects, true);

			ClimberController.finalAnimType = setting.finalAnimType;

			var timeLimitInTotal = setting.timeLimitSec;
			// The total time is split into one step per health point; for example 120 seconds with
			// a maximum health of 10 gives one point lost every 12 seconds.
			var timeLimitEach = timeLimitInTotal / HealthManager.maxHealth;
			// A zero time limit, or one rounding to zero, turns fatigue off by making the interval
			// practically endless.
			if (timeLimitEach == 0) {
				timeLimitEach = int.MaxValue;
			}
			ClimberFatigue.healthFatigueAmount = 1;
			ClimberFatigue.repeatRateSec = timeLimitEach;

			_gameController.GetComponent<HealthManager>().SetValue(setting.initHealth, true);
			// Ammo is added to whatever amount the AmmoManager already holds rather than replacing
			// it.
			_gameController.GetComponent<AmmoManager>().Increase(setting.initAmmo);

			
			/// HACK: we have to force to set starting hold here right after initializing lefthand/righthad
			/// this is acturally not necessary if u start the game in level chooser but in the other case
			/// u have to. It's lazy update tehcnique.
			this._poser.climber.LeftHandInitHold  = setting.leftHandInitHold;
			this._poser.climber.RightHandInitHold = setting.rightHandInitHold;

			this._poser.climber.InitializeGameHeight(setting.gameHeight);
		} // End of ApplySetting()
	} // End of class DifficultySetupBase
} // namespace
