namespace PlistCS
{
    /// <summary>
    /// enumerates all the possible type of plist files
    /// supported
    /// </summary>
    public enum plistType
    {
        /// <summary>
        /// Auto is first, so it is the enum's default value (0).
        /// </summary>
        Auto,
        Binary,
        Xml
    }
}
