// Stand-in for the DOTween tweening package (namespace DG.Tweening). The project's files (VolumeControl,
// Window_BugReporter) import the namespace but call none of its members, so the namespace is all that stands here,
// held by the package's entry class.
namespace DG.Tweening
{
    public static class DOTween
    {
    }
}
