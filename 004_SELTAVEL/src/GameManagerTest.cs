/*
 * An empty MonoBehaviour with no fields or methods.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL {
    public class GameManagerTest : MonoBehaviour {
    }
}
