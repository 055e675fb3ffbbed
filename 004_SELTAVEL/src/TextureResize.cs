/*
 * Declares a component with no members, marked to run in edit mode.
 */
using UnityEngine;

namespace SELTAVEL
{
    [ExecuteInEditMode]
    public class TextureResize : MonoBehaviour
    {
    }
}
