/*
 * Keeps an ammunition count in ObscuredInt fields and shows it on a UI Text and background Image
 * looked up by tag. Deduct and Increase clamp the count into min..max, then redraw it.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

namespace midafen.braneria.ClimberGame
{
	public class AmmoManager : MonoBehaviour {

		public ObscuredInt initialAmmo;
		
		public ObscuredInt defaultIncrement;

		public ObscuredInt min = 0;

		public ObscuredInt max = 25;

		// text bg color
		public Color normalBackground;

		public Color lowBackground;

		public Color emptyBackground;

		// text color
		public Color normalText;

		public Color lowText;

		public Color emptyText;

		private Text _uiText;

		private Image _uiBackground;

		private ObscuredInt _value;

		private int _lowPoint = 3;  

		private Text TheText {
			get {
				if (_uiText == null) {
					_uiText = ClimberUtils.GetComponentByTag<Text>(ClimberGameTags.UI_AMMO_TEXT);
				}
				return _uiText;
			}
		}


		private Image TheBackground {
			get {
				if (_uiBackground == null) {
					_uiBackground = ClimberUtils.GetComponentByTag<Image>(ClimberGameTags.UI_AMMO_TEXT_BGROUND);
				}
				return _uiBackground;
			}
		}

		void Awake() {
			_value = initialAmmo;
			// This overrides any inspector value, so the parameterless Deduct and Increase step by
			// one unless the field is changed later. A max of 0 falls back to 25.
			defaultIncrement = 1;
			if (max == 0) {
				max = 25;
			}

			SetTextValue();
		}

		public int value {
			get {
				return _value;
			}

			// Stores the number as given, without clamping to min..max or redrawing the display.
			set {
				_value = value;
			}
		}

		public int Deduct(int val) {
			_value = Mathf.Clamp(_value - val, min, max);

			SetTextValue();

			return _value;
		}

		public int Deduct() {
			return Deduct(defaultIncrement);
		}

		public int Increase(int val) {
			_value = Mathf.Clamp(_value + val, min, max);

			SetTextValue();

			return value;
		}

		public int Increase() {
			return Increase(defaultIncrement);
		}


		private void SetTextValue() {
			if (TheText == null || TheBackground == null) {
				return;
			}

			TheText.text = _value.ToString();

			// Normal colours are set first so that a count rising out of the low or empty range
			// gets them back. For example, 2 shows low colours, 0 shows empty and 4 shows normal.
			TheBackground.color = normalBackground;
			_uiText.color = normalText;

			if (_value <= 0) {
				TheBackground.color = emptyBackground;
				_uiText.color = emptyText;
				
			} else if (_value <= _lowPoint) {
				TheBackground.color = lowBackground;
				TheText.color = lowText;
			}
		}
	}
}
