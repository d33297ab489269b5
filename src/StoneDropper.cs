/*
 * Drops stones from the top of the screen after a caution sign, and the player can cancel a drop
 * by clicking the sign while ammo remains. Start finds the ammo manager and the pools by name and
 * computes a depth correction from the camera. A drop checks the abort flag and NoDropZone before
 * DropCoroutine shows the sign and watches for clicks. A click with ammo deducts one, shows a puff
 * and calls OnCanceled; otherwise a stone with dust spawns and OnDropped is called. Only Start
 * resets AbortAll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace midafen.braneria.ClimberGame
{
	public class StoneDropper :
		MonoBehaviour,
		DropperInterface
	{
		public static readonly string OBJ_POOL_FALLING_STONE = "Falling Stone";
		public static readonly string PARTICLE_POOL_CAUTION = "Caution";
		public static readonly string PARTICLE_POOL_CAUTION_W_HINT = "Caution with Hint";
		public static readonly string PARTICLE_POOL_FALLING_DIRT = "Falling Dirt";
		public static readonly string PARTICLE_POOL_DROP_ABORT_PUFF = "Drop abort puff";

		AudioSource _stoneShotAudioSource = null;
		AudioSource _stoneShotEmptyAudioSource = null;
		RoundRobinAudioSource _stoneCracklingAudioRR = null;

		GameObjectPool _stoneObjectPool;
		ParticleEffectPool _dustEffectPool;
		ParticleEffectPool _signEffectPool;
		ParticleEffectPool _signWithHelpEffectPool;
		ParticleEffectPool _abortPuffEffectPool;

		float _stoneOffsetY = 0.50f;
		float _signOffsetY = -0.20f;

		/// <summary>
		/// Each audio getter looks up its source on first use and caches it, looking again whenever
		/// the cached reference is null.
		/// </summary>
		public RoundRobinAudioSource StoneCracklingAudioRR {
			get {
				if (_stoneCracklingAudioRR == null) {
					_stoneCracklingAudioRR =
						SFXRoundRobinAcessor.GetAudioRoundRobinSource
						(SFXRoundRobinAcessor.Type.STONE_CRACKLING);
				}
				return _stoneCracklingAudioRR;
			}
		}

		AudioSource StoneShotAudioSource {
			get {
				if (_stoneShotAudioSource == null) {
					_stoneShotAudioSource =
						SFXSingleShotAcessor.GetAudioSingleShotSource(
							SFXSingleShotAcessor.Type.STONE_SHOT);
				}
				return _stoneShotAudioSource;
			}
		}

		AudioSource StoneShotEmptyAudioSource {
			get {
				if (_stoneShotEmptyAudioSource == null) {
					_stoneShotEmptyAudioSource =
						SFXSingleShotAcessor.GetAudioSingleShotSource(
							SFXSingleShotAcessor.Type.SHOT_EMPTY);
				}
				return _stoneShotEmptyAudioSource;
			}
		}

		float _signOffsetZ = 0f;
		float _toCameraZBasePos = -0.18f;

		bool _abortAll = false;

		/// <summary>
		/// Drops through the screen-weight overload all use this world z, whatever depth was used
		/// to find x and y.
		/// </summary>
		float _fixedStoneZPos = 0.05f;

		float _cautionTime = 4.0f;
		float _colorTurnPoint = 0.5f; // Puff change color on (_cautionTime * this number) seconds.

		/// <summary>
		/// Once cumTime passes _cautionTime plus this value, the sign loop counts this value down
		/// again, so an unclicked sign lasts about 4.0 + 0.1 + 0.1 = 4.2 seconds.
		/// </summary>
		float cautionLingerTime = 0.1f;

		/// <summary>
		/// Signs the player clicked; a pooled sign is removed from this set when it is handed out
		/// again.
		/// </summary>
		HashSet<GameObject> _clickedCautionEffects;

		float _maxZAdjust;

		AmmoManager _ammo;

		void Start ()
		{
			_ammo = GameObject.FindGameObjectWithTag (ClimberGameTags.GAME_CONTROLLER).GetComponent<AmmoManager>();

			_abortAll = false;
			_clickedCautionEffects = new HashSet<GameObject> ();

			_stoneObjectPool =
				GameObject.FindGameObjectWithTag (ClimberGameTags.OBJECT_POOL).
					GetComponent<ObjectPoolManager> ().
					GetGameObjectPoolByName (OBJ_POOL_FALLING_STONE);

			ParticlePoolManager pPoolManager =
				GameObject.FindGameObjectWithTag (ClimberGameTags.PARTICLE_POOL).
					GetComponent<ParticlePoolManager> ();

			_dustEffectPool =
				pPoolManager.GetParticleEffectPoolByName (PARTICLE_POOL_FALLING_DIRT);

			_signEffectPool =
				pPoolManager.GetParticleEffectPoolByName (PARTICLE_POOL_CAUTION);

			_signWithHelpEffectPool =
				pPoolManager.GetParticleEffectPoolByName (PARTICLE_POOL_CAUTION_W_HINT);

			_abortPuffEffectPool =
				pPoolManager.GetParticleEffectPoolByName (PARTICLE_POOL_DROP_ABORT_PUFF);

			GetMaxZAdjust ();
		}

		void GetMaxZAdjust ()
		{
			Vector3 screenTopLeft =
				ClimberUtils.WorldPosByScreenXYWeight (0f, 1.0f, _toCameraZBasePos - Camera.main.transform.position.z);

			Vector3 screenTopRight =
				ClimberUtils.WorldPosByScreenXYWeight (1.0f, 1.0f, _toCameraZBasePos - Camera.main.transform.position.z);

			// A yaw above 180 is mirrored, so 350 becomes 10, and a turn left or right by the same
			// amount gives the same result.
			float camOrientationAngle = Camera.main.transform.eulerAngles.y;

			if (camOrientationAngle  > 180.0f) {
				camOrientationAngle = 360.0f - camOrientationAngle;
			}

			// Law-of-sines estimate. With width 2, fieldOfView 60 and yaw 10, angleExt is 50
			// degrees and the result is 2 × sin 10° / sin 50° ≈ 0.45. A yaw of 0 gives 0, and then
			// depth does not vary with x.
			float screenWidth = Vector3.Distance (screenTopLeft, screenTopRight);
			float angleExt = AngleToRadians (90.0f - Camera.main.fieldOfView / 2.0f - camOrientationAngle);
			float angleIn = AngleToRadians (camOrientationAngle);
			_maxZAdjust = (screenWidth * Mathf.Sin (angleIn)) / Mathf.Sin (angleExt);
		}

		float AngleToRadians (float angle)
		{
			return ((Mathf.PI / 180f) * angle);
		}

		public void AddClickedCautionSign (GameObject obj)
		{
			_clickedCautionEffects.Add (obj);
		}

		public void AbortAll ()
		{
			_abortAll = true;
		}

		/// <summary>
		/// Depth grows linearly toward the left: weight 1 (right edge) gives the base depth, and
		/// weight 0 adds the full _maxZAdjust. For example, weight 0.25 with an adjust of 0.4 adds
		/// 0.3.
		/// </summary>
		float Zdepth (float screenXWeight)
		{
			return _toCameraZBasePos - Camera.main.transform.position.z +
					_maxZAdjust * (1.0f - screenXWeight);
		}

		public void Drop (float screenXWeight, Quaternion rot, DropperSourceInterface dropSource,
                        float intervalBeforeNext, bool showHint)
		{
			Vector3 pos = ClimberUtils.WorldPosByScreenXYWeight
				(screenXWeight, 1.0f, Zdepth (screenXWeight));
			pos = new Vector3 (pos.x, pos.y, _fixedStoneZPos);

			Drop (screenXWeight, pos, rot, dropSource, intervalBeforeNext, showHint);
		}

		public void Drop (float screenXWeight, Vector3 pos, Quaternion rot, DropperSourceInterface dropSource,
                        float intervalBeforeNext, bool showHint)
		{
			if (_abortAll) {
				return;
			}
			// A drop rejected by the abort flag or NoDropZone calls neither OnDropped nor
			// OnCanceled on its source.
			if (NoDropZone.CanDropFrom (pos)) {
				StartCoroutine (DropCoroutine (screenXWeight, pos, rot, dropSource, intervalBeforeNext, showHint));
			}
		}

		IEnumerator DropCoroutine (float screenXWeight, Vector3 pos, Quaternion rot, DropperSourceInterface dropSource,
                                    float intervalBeforeNext, bool showHint)
		{
			if (_abortAll) {
				yield break;
			}

			GameObject signEffect = null;
			// StartCoroutine runs the helper up to its first yield at once, so the callback has
			// set signEffect before the loop below reads it.
			StartCoroutine (
				SignEffectHelperCoroutine (
					pos + (Vector3.up * _signOffsetY), showHint,
					callback : delegate (GameObject obj) {
						signEffect = obj;
					}));
			float cumTime = 0f;
			while (cumTime < _cautionTime) {
				cumTime += Time.deltaTime;
				if (_abortAll) {
					yield break;
				}
				// A click consumes the set entry. If ammo is above zero it costs one ammo, cancels
				// the drop and skips the stone.
				if (_clickedCautionEffects.Contains (signEffect)) {
					_clickedCautionEffects.Remove (signEffect);
					if (_ammo.value > 0) {
						_ammo.Deduct ();
						DropAbortEffectHelper
							(signEffect.transform.position, dropSource, intervalBeforeNext);
						signEffect = null;
						yield break;
					}
				}
				yield return null;
			}

			StoneCracklingAudioRR.PlayOnceRoundRobin ();

			yield return StartCoroutine (StoneCoroutine (screenXWeight, pos, rot, dropSource, intervalBeforeNext));
		}

		IEnumerator SignEffectHelperCoroutine
			(Vector3 pos, bool showHint, System.Action<GameObject> callback)
		{
			GameObject signEffect;
			if (! showHint) {
				signEffect = _signEffectPool.NextAutoDisable ();
			} else {
				signEffect = _signWithHelpEffectPool.NextAutoDisable ();
			}
			// Pooled objects are reused, so a click recorded on an earlier use of this sign is
			// dropped before the sign is handed out.
			_clickedCautionEffects.Remove (signEffect);
			callback.Invoke (signEffect);

			signEffect.transform.position = pos;
			signEffect.SetActive (true);
			ParticleSystem signEffectPartSys =
				signEffect.GetComponentInChildren<ParticleSystem> ();
			Color initColor = signEffectPartSys.startColor;
			signEffectPartSys.enableEmission = true;
			signEffectPartSys.Play (withChildren : true);

			float cumTime = 0f;
			float trueCautionTime = _cautionTime + cautionLingerTime;
			float lingerRemain = cautionLingerTime;
			// lingerRemain only counts down after abort, or once cumTime exceeds _cautionTime plus
			// the linger time, and then runs for the linger time more. A click with ammo ends the
			// loop at once.
			while (lingerRemain > 0f) {
				if (_clickedCautionEffects.Contains (signEffect)) {
					if (_ammo.value > 0) {
						break;
					} else if (_ammo.value < 1) {
						StoneShotEmptyAudioSource.PlayOneShot (StoneShotEmptyAudioSource.clip);
						_clickedCautionEffects.Remove (signEffect);
					}
				}
				if (_abortAll || cumTime > trueCautionTime) {
					lingerRemain -= Time.deltaTime;
				}
				cumTime += Time.deltaTime;
				// The sign follows the camera. Its x offset from the screen's top-left is turned
				// into a width fraction and projected back onto the top edge, so 1.5 on a 6-wide
				// screen gives weight 0.25. When it is off-screen it stays put that frame.
				float zToCamera = _toCameraZBasePos - Camera.main.transform.position.z;
				Vector3 screenTopLeft =
					ClimberUtils.ScreenTopLeftInWorld (zToCamera);
				float worldWidth =
					ClimberUtils.ScreenWidthInWorld (zToCamera);
				float objWeightXPos = signEffect.transform.position.x - screenTopLeft.x;
				if (objWeightXPos < 0f || worldWidth < objWeightXPos) {
					yield return null;
					continue;
				}

				Vector3 worldPos =
					ClimberUtils.WorldPosByScreenXYWeight
					(objWeightXPos / worldWidth, 1.0f, zToCamera);

				signEffect.transform.position =
					worldPos + Vector3.forward * _signOffsetZ + Vector3.up * _signOffsetY;

				// The fraction is taken against trueCautionTime, so a turn point of 0.5 turns the
				// sign red after 0.5 × 4.1 = 2.05 seconds.
				if (_colorTurnPoint <= cumTime / trueCautionTime) {
					signEffectPartSys.startColor = Color.red;
				}

				yield return null;
			}
			// Cleanup.
			signEffectPartSys.enableEmission = false;
			// The sign object is pooled and reused, so its start color is restored here; without
			// this it would still be red on its next use.
			signEffectPartSys.startColor = initColor;
			signEffectPartSys.Stop (withChildren : true);
			signEffectPartSys.Clear (withChildren : true);

			yield return null;

		}

		GameObject DropAbortEffectHelper
			(Vector3 pos, DropperSourceInterface dropper, float intervalBeforeNext)
		{
			// The puff appears at the sign's position, and the source is passed intervalBeforeNext
			// through OnCanceled.
			GameObject ret = _abortPuffEffectPool.NextAutoDisable ();
			ret.transform.position = pos;
			ret.SetActive (true);

			ParticleSystem partSys = ret.GetComponentInChildren <ParticleSystem>();
			if (partSys == null) {
				return null;
			}
			if (dropper != null) {
				dropper.OnCanceled (intervalBeforeNext);
			}

			StoneShotAudioSource.PlayOneShot (StoneShotAudioSource.clip);

			partSys.enableEmission = true;
			partSys.Play (withChildren : true);

			return ret;
		}

		GameObject DustEffectHelper (Vector3 pos)
		{
			GameObject ret = _dustEffectPool.NextAutoDisable ();
			ret.transform.position = pos;
			ret.SetActive (true);

			ParticleSystem partSys = ret.GetComponentInChildren <ParticleSystem>();
			if (partSys == null) {
				return null;
			}
			partSys.enableEmission = true;
			partSys.Play (withChildren : true);

			return ret;
		}

		IEnumerator StoneCoroutine (float screenXWeight, Vector3 pos, Quaternion rot, DropperSourceInterface dropper,
		                            float intervalBeforeNext)
		{
			Stone (pos, rot);
			if (dropper != null) {
				dropper.OnDropped (screenXWeight, intervalBeforeNext);
			}
			yield return null;
		}

		void Stone (Vector3 pos, Quaternion rot)
		{
			GameObject obj = _stoneObjectPool.NextAutoDisableIn3Sec ();
			obj.tag = ClimberGameTags.FALLING_OBJECT;
			obj.transform.rotation = rot;
			obj.transform.position =
				ClimberUtils.WorldFormScreenYPosition (pos, Screen.height)
					+ Vector3.up * _stoneOffsetY;
			obj.SetActive (true);

			GameObject dustEffect = DustEffectHelper (obj.transform.position);
			if (dustEffect == null) {
				return;
			}
			// Parenting the dust to the stone makes it fall with the stone.
			dustEffect.transform.parent = obj.transform;
		}

	}
}
