/*
 * Marks a hold as the final one: HoldController finds this component and, on hand attach, passes
 * it to GameComplete.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class ClimberFinalHold : MonoBehaviour
	{
		public HoldController leftPeer;
		public HoldController rightPeer;

		void Start ()
		{
			ClimberUtils.AssertOnTrue (leftPeer == null, "The final hold need peer left hold", this);
			ClimberUtils.AssertOnTrue (rightPeer == null, "The final hold need peer right hold", this);
		}
	}
}
