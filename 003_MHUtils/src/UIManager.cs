namespace MH_UI
{
/// <summary>
/// Imported by the computer screens (using static MH_UI.UIManager); they call none of its members.
/// </summary>
public static class UIManager
{
}
}
