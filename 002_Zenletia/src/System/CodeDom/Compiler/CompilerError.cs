/*
 * Declares compiler-error types with empty constructors; only CompilerError holds data, an error
 * text and a warning flag.
 */
namespace System.CodeDom.Compiler
{
  public class CompileError {
    public CompileError() {
    }
  }
  public class CompilerErrorCollection
  {
    public CompilerErrorCollection()
    {
    }
    public void Add(CompilerError e)
    {
    }
  }
  public class CompilerError
  {
    public CompilerError()
    {
    }
    public string ErrorText { get; set; }
    /// <summary>
    /// Defaults to false, so a new CompilerError counts as an error.
    /// </summary>
    public bool IsWarning { get; set; }
  }
}
