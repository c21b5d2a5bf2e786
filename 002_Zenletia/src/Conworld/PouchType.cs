/*
 * Three pouch kinds: Glow is 0, Normal 1 and WaterBomb 2.
 */
namespace Conworld {

    public enum PouchType {
        Glow,
        Normal,
        WaterBomb
    }
}
