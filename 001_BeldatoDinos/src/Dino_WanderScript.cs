/*
 * Declares an empty Common_WanderScript subclass, so all its behavior comes from the base.
 */
using Beldato.Common;
using UnityEngine;

namespace Beldato.Dinos
{
    public class Dino_WanderScript : Common_WanderScript { }
}
