// Stand-in for the Unity engine (host): Behaviour.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool on = true;
		public bool enabled
		{
			get => on;
			set { if (on == value) return; on = value; if (go != null && go.live) EngineHost.Refresh(go); }
		}
		public bool isActiveAndEnabled => on && go != null && go.activeInHierarchy;
	}
}
