// Stand-in for the MasterAudio library: its namespace, named only in a using.
namespace DarkTonic.MasterAudio { }
