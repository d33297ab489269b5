/*
 * Pulses a Text's color between color and the color of the nearest parent Image, so the text fades
 * into its background and back. With speed 2, PingPong(Time.time * 2, 1) makes one full round trip
 * per second.
 */
using UnityEngine;
using UnityEngine.UI;


namespace midafen.braneria.ClimberGame
{
    public class TextBlinker : MonoBehaviour
    {
        public float speed;
        public Color color;

        private Text _text;
        private Color _bgColor;


        void Start()
        {
            _text = GetComponent<Text>();
            _bgColor = GetComponentInParent<Image>().color;
        }


        void Update()
        {
            float step = Mathf.PingPong(Time.time * speed, 1.0f);
            // Both colors are rebuilt with alpha 1, so the alpha of the inspector color and of the
            // background is ignored.
            _text.color = Color.Lerp(new Color(color.r, color.g, color.b), new Color (_bgColor.r, _bgColor.g, _bgColor.b), step);
        }
    }
}
