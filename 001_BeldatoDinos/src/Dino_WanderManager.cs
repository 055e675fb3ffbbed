/*
 * Gives Dinos its own Common_WanderManager type, which adds no fields or methods.
 */
using Beldato.Common;
using UnityEngine;

namespace Beldato.Dinos
{
    public class Dino_WanderManager : Common_WanderManager { }
}
