/*
 * Declares a MonoBehaviour component that holds no fields and defines no behaviour.
 */
using UnityEngine;
using UnityEngine.Events;
using MHUtils;
using TMPro;

namespace SELTAVEL
{
	public class CreatePopup : MonoBehaviour
	{
	}
}
