/*
 * Empty component with no fields or methods, so it adds no behaviour.
 */
using UnityEngine;
using Zentazo;

namespace Zenletia.World
{
	public class UI_Creator_GameObject : MonoBehaviour {
		
	}
}
