namespace Zenletia.Support
{
	/// <summary>
	/// Ordered levels, not flags like Valvador.Log.LogLevel; values run 0 to 3.
	/// </summary>
	public enum LogLevel
	{
		NONE = 0, 
		ERROR, 
		WARN,
		DEBUG
    }
}
