// Stand-in for the MiniJSON library: its namespace, named only in a using.
namespace MiniJSON { }
