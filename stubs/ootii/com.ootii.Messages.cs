// Stand-in for the ootii Messages library: its namespace, named only in a using.
namespace com.ootii.Messages { }
