/*
 * Declares an empty Common_AudioManager subclass for Dinos that adds or overrides no members.
 */
using Beldato.Common;
using UnityEngine;

namespace Beldato.Dinos
{
    public class Dino_AudioManager : Common_AudioManager { }
}
