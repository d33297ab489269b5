namespace midafen.braneria.ClimberGame
{
	/// <summary>
	/// Marks a component that drops objects for DropperSourceInterface sources.
	/// </summary>
	public interface DropperInterface
	{
	}
}
