/*
 * Keeps a static flag, cleared at Start, recording whether mouse button 0 has been pressed; it
 * outlives this component and any code may reset it.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class UserEngagement : MonoBehaviour
	{
		void Start()
		{
			_userEngaged = false;
		}

		void Update()
		{
			if(!_userEngaged && Input.GetMouseButtonDown(0))
			{
				_userEngaged = true;
			}
		}

		public static bool UserEngaged
		{
			get { return _userEngaged; }
			set { _userEngaged = value; }
		}

		static bool _userEngaged = false;
	}
}
