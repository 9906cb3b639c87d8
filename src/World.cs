/*
 * Keeps one Chunk per origin, made on first request, and a public list of origins queued for
 * redraw.
 */
using System.Collections.Generic;
using UnityEngine;

public class World : MonoBehaviour
{
    // Chunk origins queued for redrawing.
    public List<Vector3> TerrainToDrawList = new List<Vector3>();
    private Dictionary<Vector3, Chunk> chunks = new Dictionary<Vector3, Chunk>();

    public Chunk GetChunkObject(Vector3 origin)
    {
        if (!chunks.ContainsKey(origin))
        {
            chunks[origin] = new Chunk();
        }
        return chunks[origin];
    }
}
