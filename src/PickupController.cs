/*
 * Spins a pickup in place. When PickedUp is called, it grants health and ammo, plays a pickup
 * sound and an effect from a named particle pool, then destroys itself. Start looks up the health
 * and ammo managers on the game controller, and the particle pool by effectPoolName, logging an
 * error when a setting is missing.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class PickupController : MonoBehaviour, PickupItemInterface {

		public float spinSpeed;
		public Vector3 spinAxis;

		public Vector3 objectOffset;
		public float objectRotationX = 0;
		public float objectRotationY = 0;
		public float objectRotationZ = 0;

		public string effectPoolName;
		public Vector3 effectOffset;

		public SFXSingleShotAcessor.Type audioSourceType;

		public int awardPoint;
		public int healthPoint;
	
		private ParticleEffectPool _particlEffectPool;
		private GameObject 	 _gameController;
		private HealthManager _health;
		private AmmoManager _ammo;
		private ParticlePoolManager	_particlePoolManager;
		private AudioSource _pickupAudioSource;

		void Start ()
		{
			_gameController  = GameObject.FindGameObjectWithTag (ClimberGameTags.GAME_CONTROLLER);
			_health = _gameController.GetComponent<HealthManager>();
			_ammo 	= _gameController.GetComponent<AmmoManager>();

			// An empty name leaves _particlEffectPool null, so PickedUp skips the effect.
			if (! string.IsNullOrEmpty(effectPoolName)) { 
				_particlePoolManager = GameObject.FindGameObjectWithTag (ClimberGameTags.PARTICLE_POOL).GetComponent<ParticlePoolManager>();
				_particlEffectPool = _particlePoolManager.GetParticleEffectPoolByName(effectPoolName);
				if (_particlEffectPool == null) {
					Debug.LogError (ClimberUtils.Txt("Pool is null for name \"" + effectPoolName +"\" for pickup."));
				} else {
					if (_particlEffectPool.poolablePrefab == null) {
						Debug.LogError(ClimberUtils.Txt("PoolablePrefab for name \"" + effectPoolName +"\" is not set. Set it in editor."));
					}
					// The pool component is enabled here even when its prefab is missing.
					_particlEffectPool.enabled = true;
				}
			} else {
				Debug.LogError (ClimberUtils.Txt("Effect pool name must be set in editor."));
			}

			_pickupAudioSource = SFXSingleShotAcessor.GetAudioSingleShotSource(audioSourceType);

		}

		void Update ()
		{
			// The object turns about the local spinAxis, and the step in degrees scales with the
			// axis length; for example, axis (0,1,0) with spinSpeed 90 gives a quarter turn per
			// second.
			transform.Rotate(spinAxis * Time.deltaTime * spinSpeed, Space.Self);
		}

		public void PickedUp()
		{
			/// character heal if you catch pickup
			if (healthPoint > 0) {
				// Only positive values count, so a zero or negative healthPoint changes nothing.
				_health.Increase(healthPoint, false);
			}

			/// add ammo if the pickup awards points
			if (awardPoint > 0) {
				// awardPoint is granted as ammo.
				_ammo.Increase(awardPoint);
			}

			// Destroy takes effect after the current update, so the rest of this method still runs
			// and can read the pickup's position.
			Destroy(gameObject);

			_pickupAudioSource.PlayOneShot(_pickupAudioSource.clip);

			// and particles
			if (_particlEffectPool != null) {
				var effect = _particlEffectPool.NextAutoDisable();
				// The effect is placed where the pickup is, shifted by effectOffset.
				effect.transform.position = this.transform.position + effectOffset;
				effect.SetActive(true);
				var particles = effect.GetComponentInChildren<ParticleSystem>();
				particles.enableEmission = true;
				// Play(true) also starts the particle systems below the one found.
				particles.Play(true);				
			}
		}
	}
}
