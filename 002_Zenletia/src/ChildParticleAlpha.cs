/*
 * Copies a serialized alpha onto the start color of every particle system under this object,
 * inactive ones included, but only on frames where the value has changed.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ChildParticleAlpha : MonoBehaviour {
		[HideInInspector]
		[SerializeField]
		public float _alpha = 1.0f;
		private float _prev;

		public float alpha {
			get {
				return _alpha;
			}
			set{ 
				_alpha = value;
			}
		}

		void Update()
		{
				// _prev starts at 0, so with the default alpha of 1 the first Update applies the
				// color. Each apply resets RGB to white.
				if (_prev != _alpha) {
						_prev = _alpha;
						var ps_s = transform.GetComponentsInChildren<ParticleSystem> (true);
						foreach (var v in ps_s) {
								v.startColor = new Color (1, 1, 1, _alpha);
						}
				}
		}
}
