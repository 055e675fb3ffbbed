/*
 * A building with no extra behavior, used as the parent of the decoration types.
 */
using UnityEngine;

namespace SELTAVEL
{
    public class Instance_Decoration : Instance_Building
    {

    }
}
