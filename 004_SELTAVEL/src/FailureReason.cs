namespace SELTAVEL
{
	/// <summary>
	/// Why a login did not finish; the choose window shows the network message for InternetConnection
	/// and the general message for the rest.
	/// </summary>
	public enum FailureReason
	{
		NONE,
		InternetConnection,
		Refused,
		Expired
	}
}
