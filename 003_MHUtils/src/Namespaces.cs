// Instance_Building and Instance_House import MHUtils.Noise and MHUtils.UI and call nothing in them;
// a C# namespace exists only with a type in it, so each holds one empty marker.
namespace MHUtils.Noise
{
internal static class NoiseNamespace
{
}
}

namespace MHUtils.UI
{
internal static class UINamespace
{
}
}
