/*
 * Pressing a board opens a board window and binds it to this building.
 */
using MHUtils;

namespace SELTAVEL
{
    public class Instance_Board : Instance_Building
    {
        protected override void on_ObjectPressed()
        {
            Singleton<WindowManager>.Instance.Do_AddWindow<Window_Board>(false).Do_SetWindow(this);
        }
    }
}
