/*
 * Holds the effect objects that WorldGate instantiates under a LOCK_ENABLE gate and destroys when
 * the gate leaves that mode.
 */
using UnityEngine;


namespace Zenletia.World
{
	public class WorldGateEffect : MonoBehaviour {
		// 웜드 오픈을 기다리는 거품 이펙트
		public GameObject bubble;
		public GameObject eye;

		public GameObject lock2PongPong;
		public GameObject lock1Highlight;

		public GameObject gateOpenEffect1;
		public GameObject gateOpenEffect2;
		
	}	
}
