/*
 * Disables one renderer on this object at Start, and an object with none is left unchanged. The
 * while loop runs its body once; each break leaves after the first component found is disabled,
 * trying Renderer first and then the two mesh renderer types.
 */
using UnityEngine;

namespace midafen.braneria.ClimberGame
{
	public class NoRendering : MonoBehaviour
	{
		void Start()
		{
			#region L.P.
			while(true)
			{
				Renderer renderer = GetComponent<Renderer>();
				if(renderer != null)
				{
					renderer.enabled = false;
					break;
				}
				
				MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
				if(meshRenderer != null)
				{
					meshRenderer.enabled = false;
					break;
				}
				
				SkinnedMeshRenderer skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>();
				if(skinnedMeshRenderer != null)
				{
					skinnedMeshRenderer.enabled = false;
					break;
				}
				
				break;
			}
			#endregion
		}
	}
}
