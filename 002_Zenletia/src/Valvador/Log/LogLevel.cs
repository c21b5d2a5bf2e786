using System;

namespace Valvador.Log
{
	/// <summary>
	/// The enum type for the log level.
	/// </summary>
	[Flags]
	public enum LogLevel
	{
		None = 0,
		Log = 1,
		Warning = 2,
		Error = 4,
		Exception = 8,
		/// <summary>
		/// All equals Log|Warning|Error|Exception (1+2+4+8); update it when adding a flag.
		/// </summary>
		All = 15,
	}
}
