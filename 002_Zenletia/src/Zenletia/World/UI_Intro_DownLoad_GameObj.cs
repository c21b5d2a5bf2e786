/*
 * Component whose only method, Start, has an empty body and does nothing.
 */
using UnityEngine;
using Zentazo;


namespace Zenletia.World
{
	public class UI_Intro_DownLoad_GameObj : MonoBehaviour {
		void Start() {
		}
	}
}
