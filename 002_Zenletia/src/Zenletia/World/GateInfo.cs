/*
 * Plain data holder for one gate: index, world number, position, status and depth.
 */
using UnityEngine;

namespace Zenletia.World
{
	public class GateInfo
	{
		public int iGateIndex { get; set; }
		public int iWorldNum { get; set; }
		public Vector3 vt3Pos { get; set; }
		public int iStatus { get; set; }
		public int depth { get; set; }
	}
}
