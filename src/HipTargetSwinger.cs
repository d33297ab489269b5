/*
 * Sways its transform around an offset from its parent, which Start records and which needs a
 * parent: x wanders within ±0.15, y within ±0.4, and z is kept.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class HipTargetSwinger : MonoBehaviour 
	{
		private float _initOffsetX;
		private float _initOffsetY;
		private float _distX = 0.3f;
		private float _halfX = 0.15f;
		private float _distY = 0.8f;
		private float _halfY = 0.4f;

		private void Start()
		{
			_initOffsetX = transform.position.x - transform.parent.transform.position.x;
			_initOffsetY = transform.position.y - transform.parent.transform.position.y;
		}
		
		private void Update()
		{
			// A full x sweep of 0.3 at 0.05 per second takes 6 s, and y moves ten times faster.
			float posX =  Mathf.PingPong(Time.time*0.05f, _distX) - _halfX;
			float posY =  Mathf.PingPong(Time.time*0.5f, _distY) - _halfY;
			
			this.transform.position = new Vector3(this.transform.parent.transform.position.x + _initOffsetX + posX,
			                                      this.transform.parent.transform.position.y + _initOffsetY + posY,
			                                      this.transform.position.z );
		}
	}
}
