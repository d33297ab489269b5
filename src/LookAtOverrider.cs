using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace midafen.braneria.ClimberGame
{
	/// <summary>
	/// if you don't have any plan for target, you can ask us what player should do on you.
	/// PlayerでLookAtOverrideTargetトリガーを通過したモノを、TheLookAtOverrider.AddCandidateにAddして、
	/// 追加したなかから外に移動するまで一回、当たり＞＞吸着開始、外に移動＞＞リセットのように使う。
	/// 外に移動は、トリガから外にでたら、RemoveCandidateを呼び出して、それを消す。
	/// </summary>
	public class LookAtOverrider : MonoBehaviour 
	{
		/// <summary>
		/// Created in Start, so AddCandidate or RemoveCandidate called before Start would hit a
		/// null list.
		/// </summary>
		private List<Transform> _candidateTransforms;
		private Transform _current;

		// Use this for initialization
		void Start () 
		{
			_candidateTransforms = new List<Transform>();
		}
		
		public void AddCandidate(Transform t)
		{
			// Duplicates are refused, so a single RemoveCandidate clears a target even if it
			// entered twice.
			if( ! _candidateTransforms.Contains(t) )
			{
				_candidateTransforms.Add(t);
			}
		}

		public void  RemoveCandidate(Transform t)
		{
			_candidateTransforms.Remove(t);
		}

		// main recommend api
		public Transform GetRecommendation()
		{
			// Set only in Update, so it can lag one frame behind Add or Remove.
			return _current;
		}

		// Update is called once per frame
		void Update () 
		{
			// The pick is sticky while it stays a candidate. Once it is removed, the oldest
			// remaining candidate is chosen.
			if( _current != null && _candidateTransforms.Contains(_current) )
			{
				// keep recommendation until targetObject is removed by external action.
				return;
			}

			if( _candidateTransforms.Count > 0)
			{
				_current = _candidateTransforms.First();
			}
			else
			{
				_current = null;
			}
		}
	}
}
