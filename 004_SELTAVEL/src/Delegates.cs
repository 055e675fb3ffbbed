/*
 * Callback type receiving two actions, one for start and one for finish.
 */
namespace SELTAVEL
{
    public delegate void PauseAction(System.Action onStartAction, System.Action onFinishAction);
}
