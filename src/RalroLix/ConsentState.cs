namespace RalroLix
{
	/// <summary>
	/// Stored as an int in PlayerPrefs; a missing key reads as UNDEFINED
	/// </summary>
	public enum ConsentState
	{
		UNDEFINED = 0,
		APPROVED,
		DECLINED
	}
}
