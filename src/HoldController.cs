/*
 * Drives one climbing hold. At Start it finds the poser through the game controller and may hide
 * its mesh. It can also spawn a pickup and a label into a shared folder and chain hand-attach
 * callbacks that collect them and, on a final hold, end the game. Contacts with the named reach
 * colliders add the hold to, or remove it from, its manager's range sets. A click queues the hold
 * as a reach candidate. A 0.75-second coroutine shows or hides a pooled highlight. The manager is
 * set only by HoldsManager.Register.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace midafen.braneria.ClimberGame
{
	public class HoldController : MonoBehaviour, IPointerClickHandler
	{
		/// <summary>
		/// These names are matched against the other object's name in OnTriggerEnter and
		/// OnTriggerExit, and a collider with any other name is ignored.
		/// </summary>
		public static string COLLIDER_NAME_REACHABILE_HANDS = "ReachabilityHands";
		public static string COLLIDER_NAME_REACHABILE_LEFT_FOOT = "ReachabilityLeftFoot";
		public static string COLLIDER_NAME_REACHABILE_RIGHT_FOOT = "ReachabilityRightFoot";

		/// <summary>
		/// Name of a scene object that is found or created on demand and parents the pickups and
		/// labels that holds instantiate.
		/// </summary>
		public static readonly string folderName = "_HoldRuntimeObjects";
	
		public delegate void OnHandAttach ();

		public Transform targetPoint;
		public holdType type;
		public bool noRender;
		public bool noInteraction;
		public bool highlight;
		public Vector3 holdHighlightOffset;
		public Transform interactionPointparent;
		[CanBeNull] public PickupController pickupPrefab;
		[CanBeNull] public PickupTextController pickupTextPrefab;
		public Vector3 pickupTextOffset;
		public string pickupTextString;
		public Color pickupTextColor;

		/// <summary>
		/// Callbacks that run on hand attach; Start and the pickup initializers only append to it
		/// with +=, so earlier entries are kept.
		/// </summary>
		OnHandAttach _onHandAttachDelegate;
		HoldsManager _holdsManager;
		FootEffector _footEffector;
		HandEffector _handEffector;
		bool _isReachableByHands;
		
		GameObject _highlightParticle;

		GameObject _pickup;
		Text _pickupText;

		ClimberPoser _poser;
		bool _isFinal;

		GameObject _folder = null;

		float _lessFrequentInterval = 0.75f;

		void Start ()
		{
			_poser = GameObject.FindGameObjectWithTag
				(ClimberGameTags.GAME_CONTROLLER).
				GetComponent<ClimberPoserAccessor> ().poser;
			
			EnableRenderer (! noRender);

			InitPickup ();
			InitPickupText ();

			ClimberFinalHold final = GetComponent<ClimberFinalHold> ();
			if (final != null) {
				_isFinal = true;
			}
			// final is captured here, and _isFinal is set only when it was found, so GameComplete
			// receives a non-null component.
			OnHandAttachDelegate += delegate {
				if (isFinal) {
					_poser.climber.GameComplete (final);
				}
			};

			// Runs until the GameObject is deactivated or destroyed, so the highlight can lag a
			// reach change by up to the interval.
			StartCoroutine (LessFrequentUpdateCoroutine (_lessFrequentInterval));
		}

		IEnumerator LessFrequentUpdateCoroutine (float interval)
		{
			while (true) {
				LessFrequentUpdate ();
				yield return new WaitForSeconds (interval);
			}
		}

		void LessFrequentUpdate ()
		{
			// When the hold has no manager (it was not registered) or the game is complete, the
			// highlight is left as it is.
			if (_holdsManager == null  || _poser == null  ||  _poser.climber == null  ||
			    _poser.climber.IsGameComplete) {
				return;
			}

			// A highlight needs both the flag from the manager's latest Update and a fresh set
			// lookup. Failing either also clears the flag, and a hand in transition hides the
			// highlight.
			if (highlight && ! _poser.IsAtLeastOneHandTransitioning()) {
				if (IsReachableByHands && _holdsManager.CanReachByHand (this)) {
					EnableHighlight (true);
				} else {
					IsReachableByHands = false;
					EnableHighlight (false);
				}
			} else {
				EnableHighlight (false);
			}
		}

		void InitRntimeObjectFolder ()
		{
			// The first caller creates the folder and later callers reuse it; GameObject.Find only
			// sees active objects.
			if ((_folder = GameObject.Find (folderName)) == null) {
				_folder = new GameObject (folderName);
			}
		}

		void InitPickup ()
		{
			if (pickupPrefab != null) {
				InitRntimeObjectFolder ();
				_pickup =
					(GameObject)
						Instantiate (
							pickupPrefab.gameObject, targetPoint.position + pickupPrefab.objectOffset,
							Quaternion.Euler (
								pickupPrefab.objectRotationX, pickupPrefab.objectRotationY,
								pickupPrefab.objectRotationZ));

				_pickup.transform.parent = _folder.transform;
				
				// Nulling _pickup makes the collection run only once, even if a hand attaches
				// again.
				OnHandAttachDelegate += delegate {
					if (_pickup != null) {
						_pickup.GetComponent<PickupItemInterface>().PickedUp();
						_pickup = null;
					}
				};
			}
		}

		void InitPickupText ()
		{
			if (pickupTextPrefab != null) {
				InitRntimeObjectFolder ();
				string txt;
				// The label text is the explicit string if set, else the pickup's awardPoint, else
				// its healthPoint. For example, an empty string with awardPoint 10 shows "10". If
				// there is no pickup, or neither value is positive, no label is made. This reads
				// _pickup, so InitPickup must run first.
				if (!string.IsNullOrEmpty(pickupTextString)) {
					txt = pickupTextString;
				} else if (_pickup != null) {
					PickupController pc = _pickup.GetComponent<PickupController>();
					if (pc.awardPoint > 0) {
						txt = pc.awardPoint.ToString();
					} else if (pc.healthPoint > 0) {
						txt = pc.healthPoint.ToString();
					} else {
						return;
					}
				} else {
					return;
				}

				Vector3 pickupOffset = (pickupPrefab != null) ? pickupPrefab.objectOffset : Vector3.zero;
				GameObject canvas =
					(GameObject)
					Instantiate (
						pickupTextPrefab.gameObject,
						targetPoint.position + pickupOffset + pickupTextOffset,
						Quaternion.identity);
				canvas.transform.parent = _folder.transform;
				_pickupText = canvas.GetComponentInChildren<Text>();
				_pickupText.color = pickupTextColor;
				_pickupText.text = txt;

				// canvas is a captured local, and clearing it makes the label's PickedUp run only
				// once.
				OnHandAttachDelegate += delegate {
					if (canvas != null) {
						canvas.GetComponent<PickupItemInterface>().PickedUp();
						canvas = null;
					}
				};
			}
		}

		public bool isFinal {
			get {
				return _isFinal;
			}
		}

		public HoldsManager HoldsManager {
			get {
				return _holdsManager;
			}

			set {
				_holdsManager = value;
			}
		}

		public bool IsReachableByHands {
			get {
				return _isReachableByHands;
			}

			set {
				_isReachableByHands = value;
			}
		}

		public FootEffector FootEffector {
			get {
				return _footEffector;
			}
			set {
				_footEffector = value;
			}
		}

		public HandEffector HandEffector {
			get {
				return _handEffector;
			}
			set {
				_handEffector = value;
			}
		}

		public OnHandAttach OnHandAttachDelegate {
			get {
				return _onHandAttachDelegate;
			}
			set {
				_onHandAttachDelegate = value;
			}
		}

		public bool HasEffector ()
		{
			return (_footEffector != null && _handEffector != null);
		}

		public bool HasFootEffector ()
		{
			return (_footEffector != null);
		}

		public bool HasHandEffector ()
		{
			return (_handEffector != null);
		}

		/// <summary>
		/// Only turns the MeshRenderer off; passing true leaves it untouched.
		/// </summary>
		void EnableRenderer (bool enable)
		{
			if (! enable) {
				MeshRenderer renderer = GetComponent<MeshRenderer>();
				if (renderer != null) {
					renderer.enabled = enable;
				}
			}
		}

		public enum holdType {
			EDGE
		};
		
		void OnTriggerEnter (Collider other)
		{
			if (other.gameObject.name == COLLIDER_NAME_REACHABILE_HANDS) {
				_holdsManager.AddHoldsHandPotentialInRange (this);
			} else if (other.gameObject.name == COLLIDER_NAME_REACHABILE_LEFT_FOOT) {
				_holdsManager.AddHoldsLeftFootInRange (this);
			} else if (other.gameObject.name == COLLIDER_NAME_REACHABILE_RIGHT_FOOT) {
				_holdsManager.AddHoldsRightFootInRange (this);
			}
		}
		
		void OnTriggerExit (Collider other)
		{
			if (other.gameObject.name == COLLIDER_NAME_REACHABILE_HANDS) {
				_holdsManager.RemoveHoldsHandPotentialInRange (this);
			} else if (other.gameObject.name == COLLIDER_NAME_REACHABILE_LEFT_FOOT) {
				_holdsManager.RemoveHoldsLeftFootInRange (this);
			} else if (other.gameObject.name == COLLIDER_NAME_REACHABILE_RIGHT_FOOT) {
				_holdsManager.RemoveHoldsRightFootInRange (this);
			}
		}

		/// <summary>
		/// Reuses the current particle, else takes one from the final or normal pool and parents it
		/// to the hold so it follows. Disabling hands it back under the manager and drops the
		/// reference, so the next enable takes a pool object again.
		/// </summary>
		public void EnableHighlight (bool enable)
		{
			if (enable) {
				if (_highlightParticle == null) {
					if (_isFinal) {
						_highlightParticle = _holdsManager.highlightEffectFinalPool.NextAutoDisable ();
					} else {
						_highlightParticle = _holdsManager.highlightEffectNormalPool.NextAutoDisable ();
					}
				}
				_highlightParticle.transform.position = gameObject.transform.position + holdHighlightOffset;
				_highlightParticle.transform.parent = gameObject.transform;
				_highlightParticle.SetActive (true);
			} else {
				if (_highlightParticle != null) {
					_highlightParticle.transform.parent = _holdsManager.transform;
					_highlightParticle.SetActive (false);
					_highlightParticle = null;
				}
			}
		}

		/// <summary>
		/// Only queues the hold; HoldsManager.Update later hands it to the poser, and a hold
		/// already in the queue is not added again.
		/// </summary>
		public void OnPointerClick (PointerEventData eventData)
		{
			_holdsManager.AddHoldCandidate (this);
		}
	}
}
