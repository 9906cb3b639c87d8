using UnityEngine;

/// <summary>
/// A tree waiting to be drawn: the chunk it grows from and its world position.
/// </summary>
public class TreeLoc
{
    public BlockCache.TreeType Type;
    public Vector3 Chunk;
    public Vector3 Loc;

    public TreeLoc(BlockCache.TreeType type, Vector3 chunk, Vector3 loc)
    {
        Type = type;
        Chunk = chunk;
        Loc = loc;
    }
}
