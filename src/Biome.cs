/// <summary>
/// Three biome kinds, numbered 0 to 2 in declared order.
/// </summary>
public enum Biome
{
    Hills,
    Desert,
    Jungle
}
