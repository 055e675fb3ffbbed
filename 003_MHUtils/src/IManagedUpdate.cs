namespace MHUtils
{
/// <summary>
/// Updated each frame by UpdateManager while registered there, instead of by its own Update.
/// </summary>
public interface IManagedUpdate
{
	void On_ManagedUpdate();
}
}
