/*
 * Declares PathFinding, deriving from Singleton<PathFinding>, with no members of its own.
 */
using UnityEngine;

namespace MHUtils
{
public class PathFinding : Singleton<PathFinding>
{

}
}
