/*
 * Subclasses Common_SurfaceRotation with no members of its own, so its behavior is inherited.
 */
using Beldato.Common;
using UnityEngine;

namespace Beldato.Dinos
{
    public class Dino_SurfaceRotation : Common_SurfaceRotation { }
}
