namespace midafen.braneria.ClimberGame
{
	/// <summary>
	/// Told by the dropper when its drop fell or was shot down, so it can schedule the next.
	/// </summary>
	public interface DropperSourceInterface
	{
		void OnDropped(float screenXWeight, float intervalBeforeNext);
		void OnCanceled(float intervalBeforeNext);
	}
}
