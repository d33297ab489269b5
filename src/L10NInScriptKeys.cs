namespace midafen.braneria.ClimberGame
{
	/// <summary>
	/// Localisation keys used from scripts; their terms are in L10NTerms.csv.
	/// </summary>
	public static class L10NInScriptKeys
	{
		public const string L10N_KEY_COMPLETION_GREET = "CompletionGreet";
		public const string L10N_KEY_APP_TITLE = "AppTitle";
	}
}
