/*
 * Pushes an inspector float into the "_zPosOffset" property of this object's material, and only on
 * frames when the value differs from the last one sent. The material is looked up from the
 * Renderer on first use and then cached. Because the previous value also starts at 0, an offset
 * that stays at 0 is never sent.
 */
using UnityEngine;


namespace midafen.braneria.ClimberGame
{
    public class CustomShaderController : MonoBehaviour
    {
        public static readonly string SHADER_PROP_NAME_Z_OFFSET = "_zPosOffset";

        public float shaderVertexZOffset;
        private float _zPosOffsetPrev;
        private Material _material;


        private Material material
        {
            get {
                if (_material == null) {
                    Renderer renderer = GetComponent<Renderer>();
                    // Reading Renderer.material gives this renderer its own material instance, so
                    // the offset changes only this object and not others sharing the material.
                    _material = (renderer != null ? renderer : GetComponent<SkinnedMeshRenderer>()).material;
                }
                return _material;
            }
        }


        void Update()
        {
            if (shaderVertexZOffset != _zPosOffsetPrev) {
                _zPosOffsetPrev = shaderVertexZOffset;
                material.SetFloat(SHADER_PROP_NAME_Z_OFFSET, shaderVertexZOffset);
            }
        }
    }
}
