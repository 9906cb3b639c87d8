// Hills stays first: GetBlockByDepth reads (int)biome == 0 as hills.
public enum Biome
{
    Hills,
    Desert,
    Jungle
}
