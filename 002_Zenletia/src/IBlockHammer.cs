/// <summary>
/// Lets a type report whether a hammer can destroy it.
/// </summary>
public interface IBlockHammer {

    bool CanDestroyByHammer();
}
