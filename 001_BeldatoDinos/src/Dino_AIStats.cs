/*
 * Declares an empty subclass of AIStats in the Dinos namespace, inheriting everything unchanged.
 */
using Beldato.Common;
using UnityEngine;

namespace Beldato.Dinos
{
    public class Dino_AIStats : AIStats { }
}
