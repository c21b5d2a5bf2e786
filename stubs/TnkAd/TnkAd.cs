// Stand-in for the TnkAd SDK: TnkAd.Plugin (does nothing, reports nothing).
namespace TnkAd {
	public class Plugin {
		static Plugin instance;

		public static Plugin Instance { get { return instance ?? (instance = new Plugin()); } }

		public void initInstance () { }
	}
}
