namespace midafen.braneria.ClimberGame
{
	/// <summary>
	/// Switches the current language among those whose terms ship in L10NTerms.csv.
	/// </summary>
	public static class L10NSwitcher
	{
		// In the column order of L10NTerms.csv.
		public enum LangChoice
		{
			English,
			Japanese
		}

		/// <summary>
		/// A position past the list falls back to the first language.
		/// </summary>
		public static LangChoice LangChoiceEnumAtIndex(int index)
		{
			var choices = (LangChoice[])System.Enum.GetValues(typeof(LangChoice));
			return (index >= 0 && index < choices.Length) ? choices[index] : choices[0];
		}

		public static void SetLanguages(LangChoice choice)
		{
			I2.Loc.LocalizationManager.CurrentLanguage = choice.ToString();
		}
	}
}
