/// <summary>
/// An effect with a single Show method that returns a bool; IBlock.ShowWithEffect takes one.
/// </summary>
public interface IBlockCreateEffect {

    bool Show();
}
