/*
 * Checks the block helpers. BytesToWords packs each four bytes big-endian, so 1,2,3,4 becomes
 * 0x01020304, WordsToBytes reverses it, and RoundUpToBlock takes 13 to 16 and leaves 16 as it is.
 * Parallel test runs are off for the whole assembly because the tests share the module's statics
 * and its one global server.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public unsafe class BlockPackingTests
{
    [Fact]
    public void BytesPackIntoBigEndianWordsAndBack()
    {
        byte* bytes = stackalloc byte[] { 1, 2, 3, 4, 5, 6, 7, 8 };
        uint* words = stackalloc uint[2];
        Module1.BytesToWords(bytes, words);
        Assert.Equal(0x01020304U, words[0]);
        Assert.Equal(0x05060708U, words[1]);
        byte* back = stackalloc byte[8];
        Module1.WordsToBytes(words, back);
        for (int i = 0; i < 8; i++)
            Assert.Equal(bytes[i], back[i]);
    }

    [Fact]
    public void LengthsRoundUpToWholeBlocks()
    {
        Assert.Equal(16U, Module1.RoundUpToBlock(13U));
        Assert.Equal(16U, Module1.RoundUpToBlock(16U));
    }
}
