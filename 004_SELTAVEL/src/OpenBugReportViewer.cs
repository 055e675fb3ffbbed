/*
 * Declares a component with no members, so it adds no behaviour.
 */
using MHUtils;
using UnityEngine;

namespace SELTAVEL
{
	public class OpenBugReportViewer : MonoBehaviour
	{
		
	}
}
