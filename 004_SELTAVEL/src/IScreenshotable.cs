/*
 * Contract for objects that supply their own ScreenshotOption value.
 */
namespace SELTAVEL
{
    public interface IScreenshotable
    {
        ScreenshotOption Get_ScreenshotOption();
    }
}
