/// <summary>
/// The destroy counterpart of IBlockCreateEffect, with the same Show method that returns a bool.
/// </summary>
public interface IBlockDestroyEffect {

    bool Show();
}
