/// <summary>
/// Lets a type report whether it is available for a shuffle.
/// </summary>
public interface IBlockShuffle {
    bool ShuffleAvailable();
}
