/// <summary>
/// Exposes a block number and whether the block counts toward a mission.
/// </summary>
public interface IBlockMission {
    int BlockNo { get; }
    bool MissionCountable { get; }
}
