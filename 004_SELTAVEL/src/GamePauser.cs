/*
 * Declares an empty component with no fields or behaviour of its own.
 */
using MHUtils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace SELTAVEL
{
    public class GamePauser : MonoBehaviour
    {
    }
}
