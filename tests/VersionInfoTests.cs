/*
 * Tests version records built through Module1: read from the running executable, set from four
 * numbers, or read from a path with no version data. Each test queries, compares and destroys
 * them, and destroying leaves certain fields at zero.
 */
using System;
using System.Diagnostics;
using Xunit;

public unsafe class VersionInfoTests
{
    /// <summary>
    /// The argument pairs (1,1), (1,0), (0,1), (0,0) give the parts in major, minor, build, private
    /// order, which the FileVersionInfo comparison below expects.
    /// </summary>
    static int[] Parts(CVersionInfo* p) => new[]
    {
        Module1.GetVersionPart(p, 1, 1), Module1.GetVersionPart(p, 1, 0),
        Module1.GetVersionPart(p, 0, 1), Module1.GetVersionPart(p, 0, 0),
    };

    [Fact]
    public void ReadsTheFileVersionOfTheRunningProgram()
    {
        CVersionInfo info;
        Module1.CreateVersionInfo(&info);
        // CreateVersionInfo leaves a null-terminated UTF-16 path at the start of the struct.
        string path = new string((char*)&info);
        Assert.EndsWith(".exe", path);
        FileVersionInfo expected = FileVersionInfo.GetVersionInfo(path);
        Assert.Equal(new[] { expected.FileMajorPart, expected.FileMinorPart, expected.FileBuildPart, expected.FilePrivatePart }, Parts(&info));
        Assert.NotEqual(new int[4], Parts(&info));
        Module1.DestroyVersionInfo(&info);
        Assert.Equal(0, *(int*)((byte*)&info + 520));
    }

    [Fact]
    public void VersionsCompareAtEachPart()
    {
        CVersionInfo a, b;
        Module1.SetVersion(&a, 2, 3, 4, 5);
        for (int part = 0; part < 4; part++)
        {
            foreach (int delta in new[] { -1, 1 })
            {
                uint[] v = { 2, 3, 4, 5 };
                v[part] = (uint)(v[part] + delta);
                Module1.SetVersion(&b, v[0], v[1], v[2], v[3]);
                Assert.Equal(-delta, Module1.CompareVersion(&a, &b));
                Module1.DestroyVersionInfo(&b);
            }
        }
        Module1.SetVersion(&b, 2, 3, 4, 5);
        Assert.Equal(0, Module1.CompareVersion(&a, &b));
        Module1.DestroyVersionInfo(&b);
        Module1.DestroyVersionInfo(&a);
        Assert.Equal(0, *(int*)((byte*)&a + 524));
        Assert.Equal(0, *(int*)((byte*)&a + 528));
    }

    [Fact]
    public void FileWithoutVersionResourceReadsZero()
    {
        CVersionInfo info = default, zero;
        string path = typeof(Module1).Assembly.Location + ".config";
        fixed (char* s = path)
            Buffer.MemoryCopy(s, &info, 520, (path.Length + 1) * 2);
        Module1.ReadVersionInfo(&info);
        Assert.Equal(0, *(int*)((byte*)&info + 524));
        Assert.Equal(new int[4], Parts(&info));
        Module1.SetVersion(&zero, 0, 0, 0, 0);
        Assert.Equal(0, Module1.CompareVersion(&info, &zero));
        Module1.DestroyVersionInfo(&zero);
    }
}
