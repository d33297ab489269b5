/*
 * Every 100th frame, deactivates the listed objects once theTransform is farther from the main
 * camera than its far clip plane, which is read once at Start; nothing here reactivates them.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame {
public class DisableWhenTooFar : MonoBehaviour {
	public Transform theTransform = null;
	public GameObject[] objToBeDeactibated;

	private int _checkInterval = 100;
	private Camera _camera;
	private float _cameraFarClip;

	void Start()
	{
		_camera = Camera.main;
		ClimberUtils.AssertOnTrue(_camera == null, "Cannot find main camera", this);
		ClimberUtils.AssertOnTrue(theTransform == null, "Transform is not set in inspector", this);
		
		_cameraFarClip = _camera.farClipPlane;
	}
	
	// Update is called once per frame
	void Update () {
		// At 60 fps this checks about every 1.7 seconds.
		if (Time.frameCount % _checkInterval != 0) {
			return;
		}
		
		if (Vector3.Distance(_camera.transform.position, theTransform.position) > _cameraFarClip) {
			foreach(GameObject obj in objToBeDeactibated)
			{
				if (obj != null) {
					obj.SetActive( false );
				}
			}
		}
	}
}
}
