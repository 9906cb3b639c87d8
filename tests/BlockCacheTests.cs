/*
 * Each test runs on a new instance, so the constructor gives it a freshly built scene with an
 * empty World and redraw list. The tests check that generation depends only on the seed and that
 * far-off heights share one empty and one solid array. They also check that edits copy a shared
 * chunk, that coordinates floor, and that player edits beat trees and survive a Flush. The save
 * tests write real files at the path SaveFile builds and delete them in finally.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BlockCacheTests
{
    public BlockCacheTests()
    {
        TestScene.Build();
    }

    [Fact]
    public void SameSeedGivesSameTerrain()
    {
        // Output is captured only around the first constructor, whose seed message goes through
        // the Debug stub to standard output.
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        BlockCache first = new BlockCache(5);
        Console.SetOut(console);
        BlockCache second = new BlockCache(5);

        Assert.Contains("Starting with seed 5", log.ToString());
        Assert.Equal(first.GetChunkData(new Vector3(0, 0, 0)), second.GetChunkData(new Vector3(0, 0, 0)));
        // Seed 6 must change at least one block of the origin chunk.
        Assert.NotEqual(first.GetChunkData(new Vector3(0, 0, 0)), new BlockCache(6).GetChunkData(new Vector3(0, 0, 0)));
    }

    [Fact]
    public void JungleChunkGrowsTreesIntoItsNeighbours()
    {
        BlockCache cache = new BlockCache(7);
        // With seed 7 this chunk grows jungle trees whose leaves reach the chunk above, at (0, 16,
        // 16).
        Vector3 origin = new Vector3(0, 0, 16);
        Vector3 above = new Vector3(0, 16, 16);

        byte[] chunk = cache.GetChunkData(origin);

        // The second call returns the cached array rather than generating again.
        Assert.Same(chunk, cache.GetChunkData(origin));
        Assert.True(TestScene.World.GetChunkObject(origin).Dirty);
        Assert.Contains((byte)BlockType.MossCover, chunk);
        Assert.Contains((byte)BlockType.Wood, chunk);
        Assert.Contains((byte)BlockType.Liana, chunk);
        // Writing leaves into the chunk above queues that origin for redraw.
        Assert.Contains(above, TestScene.World.TerrainToDrawList);
        Assert.Contains((byte)BlockType.Leaf, cache.GetChunkData(above));
    }

    [Fact]
    public void ChunksAboveTheBandShareEmptyAndBelowShareSolid()
    {
        BlockCache cache = new BlockCache(7);

        // Chunks at y = 48 and y = -48 reuse the two shared arrays, while y = 32 and y = -32 get
        // arrays of their own.
        Assert.Same(cache.EmptyChunk, cache.GetChunkData(new Vector3(0, 48, 0)));
        Assert.Same(cache.SolidChunk, cache.GetChunkData(new Vector3(16, -48, 0)));
        Assert.All(cache.EmptyChunk, b => Assert.Equal((byte)BlockType.Air, b));
        Assert.All(cache.SolidChunk, b => Assert.Equal((byte)BlockType.Stone, b));
        Assert.NotSame(cache.EmptyChunk, cache.GetChunkData(new Vector3(0, 32, 0)));
        Assert.NotSame(cache.SolidChunk, cache.GetChunkData(new Vector3(0, -32, 0)));
    }

    [Fact]
    public void EditInASharedChunkStaysInThatChunk()
    {
        BlockCache cache = new BlockCache(1);
        cache.GetChunkData(new Vector3(0, 48, 0));
        cache.GetChunkData(new Vector3(0, -48, 0));

        // (1, 50, 1) lies in the shared empty chunk (0, 48, 0). If the edit wrote into the shared
        // array, (17, 50, 1) in chunk (16, 48, 0) would read Stone too.
        cache.SetBlock(new Vector3(1, 50, 1), (byte)BlockType.Stone);
        cache.SetBlock(new Vector3(1, -40, 1), (byte)BlockType.Air);

        Assert.Equal((byte)BlockType.Stone, cache.GetBlock(new Vector3(1, 50, 1)));
        Assert.Equal((byte)BlockType.Air, cache.GetBlock(new Vector3(17, 50, 1)));
        Assert.Equal((byte)BlockType.Air, cache.GetBlock(new Vector3(1, -40, 1)));
        Assert.Equal((byte)BlockType.Stone, cache.GetBlock(new Vector3(17, -40, 1)));
        Assert.Same(cache.EmptyChunk, cache.GetChunkData(new Vector3(16, 48, 0)));
    }

    [Fact]
    public void NegativePositionsFloorToTheirChunk()
    {
        BlockCache cache = new BlockCache(7);

        // Flooring: x = -1 belongs to chunk -16 at local 15, and y = -16 starts chunk -16 at local
        // 0.
        Assert.Equal(new Vector3(-16, -16, 0), cache.GetChunkByLoc(new Vector3(-1, -16, 15)));
        Assert.Equal(new Vector3(15, 0, 15), cache.GetBlockLocInChunk(new Vector3(-1, -16, 15)));
        // x = -17 floors to chunk -32 at local 15.
        Assert.Equal(new Vector3(-32, 16, 0), cache.GetChunkByLoc(new Vector3(-17, 16, 0)));
        Assert.Equal(new Vector3(15, 0, 0), cache.GetBlockLocInChunk(new Vector3(-17, 16, 0)));
    }

    [Fact]
    public void EditedBlockIsReadBackAndNeverOverwrittenByTrees()
    {
        BlockCache cache = new BlockCache(7);
        Vector3 loc = new Vector3(-1, -1, -1);
        Vector3 chunk = cache.GetChunkByLoc(loc);

        // SetBlock records a change. Both IfUnchanged setters then leave that block alone, but
        // still write the unchanged block at (-2, -1, -1).
        cache.SetBlock(loc, (byte)BlockType.Sand);
        cache.SetBlockIfUnchanged(chunk, loc, (byte)BlockType.Wood);
        cache.SetBlockIfUnchangedDirectly(chunk, loc, (byte)BlockType.Wood, cache.GetChunkData(chunk));
        cache.SetBlockIfUnchanged(chunk, new Vector3(-2, -1, -1), (byte)BlockType.Wood);

        Assert.Equal((byte)BlockType.Sand, cache.GetBlock(loc));
        Assert.Equal((byte)BlockType.Wood, cache.GetBlock(new Vector3(-2, -1, -1)));
    }

    [Fact]
    public void FlushedChunkIsRebuiltWithItsTreesAndChanges()
    {
        BlockCache cache = new BlockCache(7);
        Vector3 origin = new Vector3(0, 0, 16);
        cache.SetBlock(new Vector3(1, 1, 17), (byte)BlockType.Cactus);
        // A copy is needed because Flush drops the cached array. The rebuilt array is new yet
        // equal byte for byte, with the Cactus edit replayed.
        byte[] before = (byte[])cache.GetChunkData(origin).Clone();

        cache.Flush(origin);

        Assert.NotSame(before, cache.GetChunkData(origin));
        Assert.Equal(before, cache.GetChunkData(origin));
        Assert.Equal((byte)BlockType.Cactus, cache.GetBlock(new Vector3(1, 1, 17)));
    }

    [Fact]
    public void SaveWritesALineOfChangesPerChunk()
    {
        string file = SaveFile("save-test");
        try
        {
            BlockCache cache = new BlockCache(3);
            cache.SetBlock(new Vector3(1, 50, 3), (byte)BlockType.Stone);
            cache.SetBlock(new Vector3(2, 50, 3), (byte)BlockType.Sand);
            cache.SetBlock(new Vector3(-1, 60, -1), (byte)BlockType.Wood);

            cache.Save();

            // Each line holds the seed, the chunk origin, then x, y, z and type for each change in
            // local coordinates. (-1, 60, -1) lies in chunk (-16, 48, -16) at local (15, 12, 15).
            // These numbers give Stone 1, Sand 6 and Wood 10.
            Assert.Equal(new[] { "3,0,48,0,1,2,3,1,2,2,3,6,", "3,-16,48,-16,15,12,15,10," }, File.ReadAllLines(file));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void LoadReadsBackTheSeedAndChanges()
    {
        string file = SaveFile("load-test");
        try
        {
            // The second line's local (1, 2, 3) in chunk (-16, 48, -16) is world (-15, 50, -13).
            // The expected seed 9 shows that neither the blank line nor the line after it sets the
            // seed.
            File.WriteAllLines(file, new[] { "4,0,48,0,1,2,3,1,", "9,-16,48,-16,15,12,15,10,1,2,3,6,", "", "5,0,0,0," });
            BlockCache cache = new BlockCache();

            cache.Load();

            Assert.Equal(9, cache.seed);
            Assert.Equal((byte)BlockType.Stone, cache.GetBlock(new Vector3(1, 50, 3)));
            Assert.Equal((byte)BlockType.Wood, cache.GetBlock(new Vector3(-1, 60, -1)));
            Assert.Equal((byte)BlockType.Sand, cache.GetBlock(new Vector3(-15, 50, -13)));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void LoadOfAMissingFileMakesItAndStartsARandomSeed()
    {
        string file = SaveFile("missing-test");
        File.Delete(file);
        try
        {
            BlockCache cache = new BlockCache();

            cache.Load();

            Assert.True(File.Exists(file));
            // The test accepts any seed from 0 to 999998.
            Assert.InRange(cache.seed, 0, 999998);
            Assert.Equal((byte)BlockType.Air, cache.GetBlock(new Vector3(1, 50, 3)));
        }
        finally
        {
            File.Delete(file);
        }
    }

    private static string SaveFile(string worldName)
    {
        PlayerPrefs.SetString("WorldName", worldName);
        // Save and Load pick the file by the world name, so it is set before the path is built.
        return BlockCache.GetDocumentsPath() + worldName + "_" + BlockCache.filename_blocks;
    }
}
