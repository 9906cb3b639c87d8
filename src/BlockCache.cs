/*
 * Generates, caches and edits the block arrays of a chunked voxel world. Start seeds the noise and
 * builds two shared filler arrays. GetChunkData serves each chunk from the data cache, or builds
 * it with CreateLandscapeWithCaves, which also records tree spots, and then lays drawn trees and
 * the recorded block changes over it. SetBlock and GetBlock split a world position into a chunk
 * origin and a local index. SetBlock appends to the changes that Save writes as one text line per
 * chunk and Load reads back before calling Start with the stored seed. Tree parts that fall
 * outside the chunk being built go into neighbouring chunks through SetBlock, so they become saved
 * changes too.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using UnityEngine;

public class BlockCache
{
    #region "Variables"
    #region "Perlin / Simplex"
    private PerlinNoise perlinNoise;
    private ImprovedPerlin improvedPerlin;
    private SimplexNoiseGenerator simplexNoise;
    #endregion
    #region "Map Variables"
    //seed for the world generator
    public int seed = 0;
    #endregion
    #region "Noise Variables"
    // globals
    LibNoise.Unity.Generator.RiggedMultifractal rigged;
    LibNoise.Unity.Noise2D noiseMap; //array of all coords for our map.
    System.Random blockRandom;
    ChunkNoise noise;
    /// <summary>
    /// Filled in Start over one chunk-sized grid, starting from origin 0,0.
    /// </summary>
    public float[,,] VertexNoiseMap;
    /// <summary>
    /// Read by local x, y, z during generation, so every chunk sees the same block-noise pattern;
    /// it chooses between block kinds and decides where trees stand.
    /// </summary>
    float[,,] blockNoiseMap;
    #endregion
    // cache data
    private Dictionary<Vector3, byte[]> data = new Dictionary<Vector3, byte[]>();
    /// <summary>
    /// Edits per chunk origin, each holding a position local to that chunk; entries are only
    /// appended, so a later edit at the same spot is applied after an earlier one and wins.
    /// </summary>
    private Dictionary<Vector3, List<Change>> changes = new Dictionary<Vector3, List<Change>>();
    /// <summary>
    /// Tree placements per chunk origin, recorded while a chunk is generated and drawn into each
    /// freshly built array for that chunk.
    /// </summary>
    private Dictionary<Vector3, List<TreeLoc>> trees = new Dictionary<Vector3, List<TreeLoc>>();
    /// <summary>
    /// Several cache entries can point at this same array and at SolidChunk, so a write into one of
    /// them would show in every chunk that shares it.
    /// </summary>
    public byte[] EmptyChunk;
    public byte[] SolidChunk;
    World world;
    #endregion
    #region "Constructor (noBuild?) / Methods"

    /// <summary>
    /// Leaves the cache unstarted: world, noise and the shared arrays are only set by Start, so
    /// Start or Load must run before any chunk call.
    /// </summary>
    public BlockCache()
    {
        int mySeed = UnityEngine.Random.Range(0, 999999);
    }

    //Constructor
    public BlockCache(int seed)
    {
        Start(seed);
    }

    #region "Save Load"

    /// <summary>
    /// Suffix of the save file; the full name is the documents path, then the WorldName player
    /// pref, then "_", then this.
    /// </summary>
    public static string filename_blocks = "blocks.txt";

    /// <summary>
    /// Must run before chunk access; it needs a scene object named "World" with a World component,
    /// and it does not clear data, changes or trees.
    /// </summary>
    public void Start(int seed)
    {
        world = GameObject.Find("World").GetComponent<World>();
        this.seed = seed;

        Debug.Log("Starting with seed " + seed);
        //start building blocks
        blockRandom = new System.Random(seed);
        noise = new ChunkNoise(seed);
        //start building chunks
        VertexNoiseMap = new float[Chunk.Size, Chunk.Size, Chunk.Size];
        noise.FillMap3D(VertexNoiseMap, 0, 0, 1, 10f, 1f);
        blockNoiseMap = new float[Chunk.Size, Chunk.Size, Chunk.Size];
        noise.FillMap3D(blockNoiseMap, 0, 0, 1, 10f, 1f);

        // Both shared arrays are handed out by GetChunkData for chunks far above or below the
        // terrain band, so those chunks need no generation of their own.
        EmptyChunk = new byte[Chunk.Size * Chunk.Size * Chunk.Size];
        for (int i = 0; i < EmptyChunk.Length; i++)
        {
            EmptyChunk[i] = (byte)BlockType.Air;
        }

        SolidChunk = new byte[Chunk.Size * Chunk.Size * Chunk.Size];
        for (int i = 0; i < SolidChunk.Length; i++)
        {
            SolidChunk[i] = (byte)BlockType.Stone;
        }
    }

    /// <summary>
    /// Writes one line per chunk with edits, for example "123,0,16,-32,1,2,3,5," then a newline,
    /// for seed 123, chunk (0,16,-32) and one change at local (1,2,3) to block 5; every field ends
    /// with a comma.
    /// </summary>
    public void Save()
    {
        using (FileStream fs = File.Create(GetDocumentsPath() + PlayerPrefs.GetString("WorldName") + "_" + filename_blocks))
        {
            foreach (KeyValuePair<Vector3, List<Change>> kvp in changes)
            {
                // The seed is repeated on every line, and Load keeps the one from the last line it
                // reads.
                WriteToFile(fs, seed + ",");
                WriteToFile(fs, kvp.Key.x + ",");
                WriteToFile(fs, kvp.Key.y + ",");
                WriteToFile(fs, kvp.Key.z + ",");
                foreach (Change change in changes[kvp.Key])
                {
                    WriteToFile(fs, change.Loc.x + "," +
                            change.Loc.y + "," +
                            change.Loc.z + "," +
                            change.BlockType + ","
                            );
                }
                WriteToFile(fs, "\n");
            }
        }
    }

    /// <summary>
    /// Encodes each piece as UTF-8 bytes and writes it straight to the stream.
    /// </summary>
    private void WriteToFile(FileStream fs, string val)
    {
        Byte[] info = new UTF8Encoding(true).GetBytes(val);
        fs.Write(info, 0, info.Length);
    }

    /// <summary>
    /// Appends the stored edits to changes without clearing them first, then restarts generation
    /// with the seed from the file.
    /// </summary>
    public void Load()
    {
        FileStream file = null;
        StreamReader sr = null;
        // Used as the seed only when the file has no lines.
        int tmpseed = UnityEngine.Random.Range(0, 999999);

        try
        {
            // OpenOrCreate makes an empty file if none exists, so a new world loads with no
            // changes.
            file = new FileStream(GetDocumentsPath() + PlayerPrefs.GetString("WorldName") + "_" + filename_blocks, FileMode.OpenOrCreate);
            sr = new StreamReader(file);

            while (true)
            {
                var line = sr.ReadLine();
                // Reading stops at the first empty line or at end of file.
                if (string.IsNullOrEmpty(line)) break;

                string[] split = line.Split(',');
                tmpseed = System.Int32.Parse(split[0]);
                int x = System.Int32.Parse(split[1]);
                int y = System.Int32.Parse(split[2]);
                int z = System.Int32.Parse(split[3]);
                Vector3 chunkPos = new Vector3(x, y, z);

                // A line with only seed and chunk fields, plus the trailing empty field, has five
                // parts and carries no changes.
                if (split.Length > 5)
                {
                    for (int i = 4; i < split.Length; i += 4)
                    {
                        // The trailing comma that Save writes leaves an empty last field; in the
                        // example line i reaches 8 on that field and skips it.
                        if (split[i] == string.Empty)
                        {
                            continue;
                        }
                        int xi = int.Parse(split[i]);
                        int yi = int.Parse(split[i + 1]);
                        int zi = int.Parse(split[i + 2]);
                        byte val = byte.Parse(split[i + 3]);

                        Change change = new Change(new Vector3(xi, yi, zi), val);

                        if (changes.ContainsKey(chunkPos))
                        {
                            changes[chunkPos].Add(change);
                        }
                        else
                        {
                            List<Change> tempList = new List<Change>();
                            tempList.Add(change);
                            changes[chunkPos] = tempList;
                        }
                    }
                }
            }
        }
        finally
        {
            if (sr != null) sr.Close();
            if (file != null) file.Close();
        }
        // Start runs after parsing, so the noise is reseeded from the file.
        Start(tmpseed);
    }

    /// <summary>
    /// Returns Application.persistentDataPath with a trailing slash; the save file is built on that
    /// path.
    /// </summary>
    public static string GetDocumentsPath()
    {
        string path = Application.dataPath.Substring(0, Application.dataPath.Length - 5);
        path = path.Substring(0, path.LastIndexOf('/'));
        return Application.persistentDataPath + "/";
    }
    #endregion
    #endregion

    #region "Chunk Building"
    /// <summary>
    /// Returns the cached array for a chunk origin, or builds, caches and returns one; the origin
    /// is in block units, a multiple of Chunk.Size on each axis.
    /// </summary>
    public byte[] GetChunkData(Vector3 coords)
    {
        if (data.ContainsKey(coords))
        {
            return data[coords];
        }
        byte[] block_array;
        bool changesThere = changes.ContainsKey(coords);
        // A chunk whose origin y is at least three chunks up gets the shared air array, and one at
        // least three chunks down gets the shared stone array, but only when no edits exist for
        // it, so edits are never written into a shared array.
        if (coords.y / Chunk.Size > 2 && !changesThere)
        {
            block_array = EmptyChunk;
        }
        else if (coords.y / Chunk.Size < -2 && !changesThere)
        {
            block_array = SolidChunk;
        }
        else
        {
            block_array = CreateLandscapeWithCaves((int)coords.x, (int)coords.y, (int)coords.z);
        }

        // The array is cached before trees are drawn, so if tree drawing reaches back into this
        // chunk through neighbours, GetChunkData returns this array and does not build it again.
        data[coords] = block_array;

        if (trees.ContainsKey(coords))
        {
            foreach (var tree in trees[coords])
            {
                DrawTree(tree.Type, tree.Chunk, tree.Loc, data[coords]);
            }
        }

        // Edits are laid on after trees, so a player edit overrides a tree block at the same spot.
        if (changesThere)
        {
            foreach (var change in changes[coords])
            {
                // Local index is x + Size*(y + Size*z), the same layout as z*Size*Size + y*Size +
                // x used elsewhere.
                block_array[(int)change.Loc.x + Chunk.Size * ((int)change.Loc.y + Chunk.Size * (int)change.Loc.z)] = change.BlockType;
            }
        }

        // Marks the chunk object for rebuild each time an array is built.
        world.GetChunkObject(coords).Dirty = true;
        return block_array;
    }

    /// <summary>
    /// Drops the cached array so the next GetChunkData regenerates it and reapplies trees and
    /// edits.
    /// </summary>
    public void Flush(Vector3 coords)
    {
        if (data.ContainsKey(coords))
            data.Remove(coords);
    }

    /// <summary>
    /// Builds a new array for the chunk whose origin is (chunkX, chunkY, chunkZ), choosing one
    /// biome for the whole chunk.
    /// </summary>
    private byte[] CreateLandscapeWithCaves(int chunkX, int chunkY, int chunkZ)
    {
        //Based on PerlinNoise2DTerrain example
        Biome biome = Biome.Hills;
        byte[] block_array = new byte[Chunk.Size * Chunk.Size * Chunk.Size];
        // The biome comes from 2D noise at the chunk origin times 10: above 8 is Desert, below -8
        // is Jungle, anything else stays Hills.
        float t = noise.GetValue2D(chunkX, chunkZ, 1, 0.06f, 5f) * 10;
        if (t > 8)
        {
            biome = Biome.Desert;
        }
        if (t < -8)
        {
            biome = Biome.Jungle;
        }
        bool treeMade = false;
        for (int x = 0; x < Chunk.Size; x++)
        {
            for (int z = 0; z < Chunk.Size; z++)
            {
                int xVal = chunkX + x;
                int zVal = chunkZ + z;
                // Surface height of this column in world blocks; blocks at or below it are ground.
                float depth = noise.GetValue2D(xVal, zVal, 2, 0.25f, 2.5f);
                for (int y = 0; y < Chunk.Size; y++)
                {
                    int yVal = chunkY + y;
                    //Create Blocks
                    BlockType blockType = BlockType.Air;
                    float blockNoise = blockNoiseMap[x, y, z];
                    // Below the surface, the block kind depends on how far below it the block
                    // lies, for example depth 12.4 at yVal 10 gives 2.4.
                    if (yVal <= depth)
                    {
                        blockType = (BlockType)GetBlockByDepth(depth - yVal, biome, blockNoise);
                        float cavesVal = noise.GetValue3D(xVal, yVal, zVal, 2, 0.5f, 5.0f);
                        // A large 3D noise value hollows the block into a cave.
                        if (cavesVal > 200f)
                        {
                            blockType = BlockType.Air;
                        }
                        else if (yVal == Mathf.Floor(depth))
                        {
                            if (biome == Biome.Desert)
                            {
                                if (blockNoise > 0.45f)
                                {
                                    // The first tree of a generation replaces the chunk's tree
                                    // list, so rebuilding a chunk after Flush does not add its
                                    // trees twice.
                                    if (!treeMade)
                                    {
                                        trees[new Vector3(chunkX, chunkY, chunkZ)] = new List<TreeLoc>();
                                        treeMade = true;
                                    }
                                    AddTree(TreeType.Cactus, new Vector3(chunkX, chunkY, chunkZ), new Vector3(xVal, yVal, zVal));
                                }
                            }
                            else if (biome == Biome.Jungle)
                            {
                                if (blockNoise > 0.45f)
                                {
                                    if (!treeMade)
                                    {
                                        trees[new Vector3(chunkX, chunkY, chunkZ)] = new List<TreeLoc>();
                                        treeMade = true;
                                    }
                                    AddTree(TreeType.Jungle, new Vector3(chunkX, chunkY, chunkZ), new Vector3(xVal, yVal, zVal));
                                }
                            }
                        }
                    }
                    else if (biome != Biome.Jungle && yVal <= depth * 4)
                    {
                        // Above the surface, Hills and Desert columns can hold overhangs up to
                        // depth*4 where 3D noise is below -0.03; a negative depth makes depth*4
                        // lower than depth, so no overhang forms there.
                        float cavesVal = noise.GetValue3D(xVal, yVal, zVal, 2, 0.2f, 0.5f);
                        if (cavesVal < -0.03)
                        {
                            blockType = (BlockType)GetBlockByDepth((depth * 4) - yVal, biome, blockNoise);
                        }
                    }
                    // Air is the default, so anything not set above stays empty.
                    block_array[x + Chunk.Size * (y + Chunk.Size * z)] = (byte)blockType;
                }
            }
        }
        return block_array;
    }
    #endregion
    #region "Enums"
    #region "Blocks"
    //These are the "genetic" blocks... used for constructing the terrain later
    /*
     * Main Colors
     * Air (black)
     * Stone
     * Water
     * Lava?
     * Sand (Habitable? A yes! No)
     * Soil (dirt.. build size based on climate? humidity?)
     * Shroom (A caveblock? could grow underground)
     * Wood (Wood)
     * Leaves (Leaves!)
     * Coal
     * Raw Ore
     * Platform
     * Brick
     * Upgrade Block (Iron, mithril, adamantyl)
     * Volcanic Ash
     * Snow
     * Cactus
     * Moss (A block type is used for anyway?)
     */
    #endregion
    #region "Trees"
    public enum TreeType
    {
        Jungle,
        Pine,
        Big,
        Cactus
    }
    #endregion
    #endregion

    /// <summary>
    /// Maps depth below the surface, biome and block noise to a block id. Hills: up to 1 is Grass,
    /// up to 5 is Dirt, deeper is Water above 0.7 noise, Gravel above 0.4, else Stone; for example
    /// depth 3.2 gives Dirt. Desert: deeper than 5 is Water or Stone, nearer the surface Sandstone
    /// below 0.4 noise, else Sand. Jungle is like Hills but with MossCover on top and no Gravel.
    /// Any other biome gets Dirt.
    /// </summary>
    private int GetBlockByDepth(float depth, Biome biome, float noise)
    {
        //start with hills
        if (biome == Biome.Hills)
        {
            if (depth > 1f)
            {
                if (depth > 5)
                {
                    if (noise > 0.7f)
                    {
                        return (int)BlockType.Water;
                    }
                    if (noise > 0.4f)
                    {
                        return (int)BlockType.Gravel;
                    }

                    return (int)BlockType.Stone;
                }
                return (int)BlockType.Dirt; //Earth type biome
            }
            return (int)BlockType.Grass; // earth biome
        }
        if (biome == Biome.Desert)
        {
            if (depth > 5)
            {
                if (noise > 0.4f)
                {
                    return (int)BlockType.Water;
                }
                return (int)BlockType.Stone;
            }
            if (noise < 0.4f)
            {
                return (int)BlockType.Sandstone;
            }
            return (int)BlockType.Sand;
        }
        if (biome == Biome.Jungle)
        {
            if (depth > 1f)
            {
                if (depth > 5)
                {
                    if (noise > 0.4f)
                    {
                        return (int)BlockType.Water;
                    }
                    return (int)BlockType.Stone;
                }
                return (int)BlockType.Dirt;
            }
            return (int)BlockType.MossCover;
        }
        return (int)BlockType.Dirt;
    }

    #region "World Changes"

    /// <summary>
    /// Appends a tree placement to the chunk's list, creating the list if it is missing.
    /// </summary>
    private void AddTree(TreeType type, Vector3 chunk, Vector3 loc)
    {
        if (!trees.ContainsKey(chunk))
        {
            trees[chunk] = new List<TreeLoc>();
        }
        trees[chunk].Add(new TreeLoc(type, chunk, loc));
    }

    /// <summary>
    /// Draws a tree whose base is the world position loc into the chunk being built, sending parts
    /// outside it to other chunks through SetTreeBlock.
    /// </summary>
    private void DrawTree(TreeType type, Vector3 chunk, Vector3 loc, byte[] data)
    {
        int xVal = (int)loc.x;
        int yVal = (int)loc.y;
        int zVal = (int)loc.z;
        int xcoord = System.Math.Abs(xVal);
        int ycoord = System.Math.Abs(yVal);
        int zcoord = System.Math.Abs(zVal);
        int xbit = ((xVal < 0)) ? ((Chunk.Size - (xcoord % Chunk.Size)) % Chunk.Size) : (xVal % Chunk.Size);
        int ybit = ((yVal < 0)) ? ((Chunk.Size - (ycoord % Chunk.Size)) % Chunk.Size) : (yVal % Chunk.Size);
        int zbit = ((zVal < 0)) ? ((Chunk.Size - (zcoord % Chunk.Size)) % Chunk.Size) : (zVal % Chunk.Size);

        //find the lowest coordinate, which will be our chunk to update later
        int x = xVal - xbit;
        int y = yVal - ybit;
        int z = zVal - zbit;

        int height = 0; //For calculating tree height
        int width = 0;
        //draw tree?
        switch (type)
        {
            // A cactus is a column of 8 Cactus blocks, i from 0 to 7.
            case TreeType.Cactus:
                height = 7;
                for (int i = 0; i <= height; i++)
                {
                    // Only ybit is used here: ybit + i is the block's local height, which
                    // SetTreeBlock uses to tell whether the block is still inside this chunk.
                    int yTreeVal = ybit + i;
                    SetTreeBlock(chunk, new Vector3(loc.x, loc.y + i, loc.z), yTreeVal, (byte)BlockType.Cactus, data);
                }
                break;
            // A jungle tree has a 17-block trunk, i from 0 to 16.
            case TreeType.Jungle:
                height = 16;
                width = 7;
                for (int i = 0; i <= height; i++)
                {
                    int yTreeVal = ybit + i;
                    int leafWidth = 3;
                    // Leaves form a 7 by 7 layer at i 11 and 15 and a 5 by 5 layer at the top, i
                    // 16.
                    if (i == height || i == height - 1 || i == height - 5)
                    {
                        if (i == height)
                        {
                            leafWidth = 2;
                        }
                        for (int j = leafWidth * -1; j <= leafWidth; j++)
                        {
                            for (int ki = leafWidth * -1; ki <= leafWidth; ki++)
                            {
                                SetTreeBlock(chunk, new Vector3(loc.x + j, loc.y + i, loc.z + ki), yTreeVal, (byte)BlockType.Leaf, data);
                            }
                        }
                    }
                    // Lianas hang at the four diagonal corners, 3 blocks out from the trunk, for i
                    // 5 to 15; the top layer is excluded, so the offset is always 3.
                    if (i < height && i > 4)
                    {
                        SetTreeBlock(chunk, new Vector3(loc.x - leafWidth, loc.y + i, loc.z - leafWidth), yTreeVal, (byte)BlockType.Liana, data);
                        SetTreeBlock(chunk, new Vector3(loc.x + leafWidth, loc.y + i, loc.z + leafWidth), yTreeVal, (byte)BlockType.Liana, data);
                        SetTreeBlock(chunk, new Vector3(loc.x - leafWidth, loc.y + i, loc.z + leafWidth), yTreeVal, (byte)BlockType.Liana, data);
                        SetTreeBlock(chunk, new Vector3(loc.x + leafWidth, loc.y + i, loc.z - leafWidth), yTreeVal, (byte)BlockType.Liana, data);
                    }
                    // The trunk is set after the leaves of the same layer, so Wood replaces the
                    // centre leaf.
                    SetTreeBlock(chunk, new Vector3(loc.x, loc.y + i, loc.z), yTreeVal, (byte)BlockType.Wood, data);
                }

                break;
            default:
                break;
        }
        //update chunks that need redrawing
        for (int i = 0; i <= height; i++)
        {
            // width/2 gives offsets -3 to 3 for a jungle tree and just 0 for a cactus; each
            // position in another chunk queues that chunk on the world's draw list.
            for (int j = 0 - (width / 2); j <= width / 2; j++)
            {
                for (int ki = 0 - (width / 2); ki <= width / 2; ki++)
                {
                    var changeLoc = new Vector3(loc.x + j, loc.y + i, loc.z + ki);
                    Vector3 tempChunk = GetChunkByLoc(changeLoc);
                    if (tempChunk != chunk)
                    {
                        world.TerrainToDrawList.Add(tempChunk);
                    }
                }
            }
        }
    }

    /// <summary>
    /// yVal is the local height; a block in this chunk's column and below its top is written
    /// straight into the array being built, any other goes through SetBlock as a saved change to
    /// its own chunk.
    /// </summary>
    private void SetTreeBlock(Vector3 chunk, Vector3 loc, int yVal, byte blockType, byte[] data)
    {
        //logic for whether a block should be set is in SetBlockIfUnchangedDirectly
        Vector3 locChunk = GetChunkByLoc(loc);
        if (yVal < Chunk.Size && locChunk.x == chunk.x && locChunk.z == chunk.z)
        {
            SetBlockIfUnchangedDirectly(chunk, loc, blockType, data);
        }
        else
        {
            SetBlockIfUnchanged(locChunk, loc, blockType);
        }
    }

    /// <summary>
    /// Writes a block into the given array unless an edit is recorded at that spot, and marks the
    /// chunk for rebuild.
    /// </summary>
    public void SetBlockIfUnchangedDirectly(Vector3 chunk, Vector3 loc, byte blockType, byte[] data)
    {
        var blockLocInChunk = GetBlockLocInChunk(loc);
        if (!IsChangeAt(chunk, blockLocInChunk))
        {
            world.GetChunkObject(chunk).Dirty = true;
            data[(int)blockLocInChunk.z * Chunk.Size * Chunk.Size + (int)blockLocInChunk.y * Chunk.Size + (int)blockLocInChunk.x] = blockType;
        }
    }

    /// <summary>
    /// Writes through SetBlock, which records a saved change, unless an edit already exists at that
    /// spot.
    /// </summary>
    public void SetBlockIfUnchanged(Vector3 chunk, Vector3 loc, byte blockType)
    {
        var blockLocInChunk = GetBlockLocInChunk(loc);
        if (!IsChangeAt(chunk, blockLocInChunk))
        {
            SetBlock(loc, blockType, true);
        }
    }

    /// <summary>
    /// Linear scan of the chunk's edits for one at the given local position; false when the chunk
    /// has none.
    /// </summary>
    private bool IsChangeAt(Vector3 chunkLoc, Vector3 loc)
    {
        if (changes.ContainsKey(chunkLoc))
        {
            foreach (Change change in changes[chunkLoc])
            {
                if (change.Loc == loc)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Same as SetBlock with save set to true.
    /// </summary>
    public void SetBlock(Vector3 loc, byte blockType)
    {
        SetBlock(loc, blockType, true);
    }

    //saves automatically
    public void SetBlock(Vector3 loc, byte blockType, bool save)
    {
        // Finds the chunk origin and local position the same way as GetChunkByLoc and
        // GetBlockLocInChunk.
        Vector3 chunkCoord = GetChunkByLoc(loc);

        int xVal = (int)loc.x;
        int yVal = (int)loc.y;
        int zVal = (int)loc.z;
        int xcoord = System.Math.Abs(xVal);
        int ycoord = System.Math.Abs(yVal);
        int zcoord = System.Math.Abs(zVal);
        int xbit = ((xVal < 0)) ? ((Chunk.Size - (xcoord % Chunk.Size)) % Chunk.Size) : (xVal % Chunk.Size);
        int ybit = ((yVal < 0)) ? ((Chunk.Size - (ycoord % Chunk.Size)) % Chunk.Size) : (yVal % Chunk.Size);
        int zbit = ((zVal < 0)) ? ((Chunk.Size - (zcoord % Chunk.Size)) % Chunk.Size) : (zVal % Chunk.Size);

        //find the lowest coordinate, which will be our chunk to update later
        int x = xVal - xbit;
        int y = yVal - ybit;
        int z = zVal - zbit;

        // With save, the edit is recorded in local coordinates so it is reapplied each time the
        // chunk is rebuilt and written out by Save.
        if (save)
        {
            Change change = new Change(new Vector3(xbit, ybit, zbit), blockType);

            // add the change to the dictionary
            if (changes.ContainsKey(chunkCoord))
            {
                changes[chunkCoord].Add(change);
            }
            else
            {
                List<Change> tempList = new List<Change>();
                tempList.Add(change);
                changes[chunkCoord] = tempList;
            }
        }

        // A chunk still backed by the shared EmptyChunk or SolidChunk is flushed, so GetChunkData
        // builds it its own array with its changes.
        if (data.ContainsKey(chunkCoord) && (data[chunkCoord] == EmptyChunk || data[chunkCoord] == SolidChunk))
        {
            Flush(chunkCoord);
        }

        // get the chunk data and set the blocktype correctly
        byte[] chunk_data = GetChunkData(new Vector3(x, y, z));
        // If the chunk was just built, GetChunkData has already applied the recorded change, and
        // this write sets the same value.
        chunk_data[zbit * Chunk.Size * Chunk.Size + ybit * Chunk.Size + xbit] = blockType;
    }

    /// <summary>
    /// Reads one block at a world position, building the chunk's array first if it is not cached.
    /// </summary>
    public byte GetBlock(Vector3 loc)
    {
        int xVal = (int)loc.x;
        int yVal = (int)loc.y;
        int zVal = (int)loc.z;
        int xcoord = System.Math.Abs(xVal);
        int ycoord = System.Math.Abs(yVal);
        int zcoord = System.Math.Abs(zVal);
        int xbit = ((xVal < 0)) ? ((Chunk.Size - (xcoord % Chunk.Size)) % Chunk.Size) : (xVal % Chunk.Size);
        int ybit = ((yVal < 0)) ? ((Chunk.Size - (ycoord % Chunk.Size)) % Chunk.Size) : (yVal % Chunk.Size);
        int zbit = ((zVal < 0)) ? ((Chunk.Size - (zcoord % Chunk.Size)) % Chunk.Size) : (zVal % Chunk.Size);

        //find the lowest coordinate, which will be our chunk to update later
        int x = xVal - xbit;
        int y = yVal - ybit;
        int z = zVal - zbit;

        byte[] chunk_data = GetChunkData(new Vector3(x, y, z));
        return chunk_data[zbit * Chunk.Size * Chunk.Size + ybit * Chunk.Size + xbit];
    }

    //From World
    //Note: this doesn't work well with off chunk loc (past min max)
    public Vector3 GetChunkByLoc(Vector3 loc)
    {
        int xVal = (int)loc.x;
        int yVal = (int)loc.y;
        int zVal = (int)loc.z;
        int xcoord = System.Math.Abs(xVal);
        int ycoord = System.Math.Abs(yVal);
        int zcoord = System.Math.Abs(zVal);
        // Negative positions wrap to a non-negative offset, for example with Chunk.Size 16 an xVal
        // of -1 gives xbit 15 and origin -16, and -16 gives xbit 0 and origin -16; the int cast
        // truncates toward zero, so -0.5 is treated as 0.
        int xbit = ((xVal < 0)) ? ((Chunk.Size - (xcoord % Chunk.Size)) % Chunk.Size) : (xVal % Chunk.Size);
        int ybit = ((yVal < 0)) ? ((Chunk.Size - (ycoord % Chunk.Size)) % Chunk.Size) : (yVal % Chunk.Size);
        int zbit = ((zVal < 0)) ? ((Chunk.Size - (zcoord % Chunk.Size)) % Chunk.Size) : (zVal % Chunk.Size);

        //find the lowest coordinate, which will be our chunk to update later
        int x = xVal - xbit;
        int y = yVal - ybit;
        int z = zVal - zbit;
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Returns only the offset inside the chunk, each axis from 0 to Chunk.Size - 1.
    /// </summary>
    public Vector3 GetBlockLocInChunk(Vector3 loc)
    {
        int xVal = (int)loc.x;
        int yVal = (int)loc.y;
        int zVal = (int)loc.z;
        int xcoord = System.Math.Abs(xVal);
        int ycoord = System.Math.Abs(yVal);
        int zcoord = System.Math.Abs(zVal);
        int xbit = ((xVal < 0)) ? ((Chunk.Size - (xcoord % Chunk.Size)) % Chunk.Size) : (xVal % Chunk.Size);
        int ybit = ((yVal < 0)) ? ((Chunk.Size - (ycoord % Chunk.Size)) % Chunk.Size) : (yVal % Chunk.Size);
        int zbit = ((zVal < 0)) ? ((Chunk.Size - (zcoord % Chunk.Size)) % Chunk.Size) : (zVal % Chunk.Size);

        return new Vector3(xbit, ybit, zbit);
    }
    #endregion
}
