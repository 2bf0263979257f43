namespace RalroLix
{
	/// <summary>
	/// Hears the player's decisions on an agreement, by its id
	/// </summary>
	public interface IConsentListener
	{
		void OnAgree(string id);
		void OnDecline(string id);
		void OnRewoke(string id);
	}
}
