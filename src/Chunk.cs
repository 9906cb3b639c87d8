/// <summary>
/// A chunk as the renderer sees it: Dirty asks for it to be drawn again.
/// </summary>
public class Chunk
{
    public const int Size = 16;
    public bool Dirty;
}
