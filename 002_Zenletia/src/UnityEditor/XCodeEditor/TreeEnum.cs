namespace UnityEditor.XCodeEditor
{
	/// <summary>
	/// Values follow declaration order; ABSOLUTE is 0 and the default.
	/// </summary>
	public enum TreeEnum {
			ABSOLUTE,		//absolute
			GROUP,			//group
			BUILT_PRODUCTS_DIR,	//built products dir
			DEVELOPER_DIR,		//developer dir
			SDKROOT,		//SDKROOT
			SOURCE_ROOT,		//source_root
	}
}
