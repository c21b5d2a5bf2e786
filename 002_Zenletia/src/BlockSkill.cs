/// <summary>
/// Empty class with only a default constructor; it holds no state.
/// </summary>
public class BlockSkill
{
    public BlockSkill()
    {
    }
}
