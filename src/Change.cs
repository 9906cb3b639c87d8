using UnityEngine;

/// <summary>
/// A player's edit: Loc is local to its chunk.
/// </summary>
public class Change
{
    public Vector3 Loc;
    public byte BlockType;

    public Change(Vector3 loc, byte blockType)
    {
        Loc = loc;
        BlockType = blockType;
    }
}
