namespace midafen.braneria.ClimberGame
{
	/// <summary>
	/// Something on a hold that reacts when the climber grabs that hold.
	/// </summary>
	public interface PickupItemInterface
	{
		void PickedUp();
	}
}
