/*
 * Tests the string helpers: conversion into an inline buffer or a heap buffer, the conversion
 * buffer allocator, reference-counted string data on a heap, and the length a printf-style format
 * would produce. String data is built by hand. It has a 16-byte header of manager, length,
 * allocated length and reference count, followed by the characters and a terminator.
 */
using System;
using Xunit;

public unsafe class StringTests
{
    [Fact]
    public void ConvertsIntoTheInlineBufferOrAHeapBuffer()
    {
        ATL.CW2WEX conversion;
        char** converted = (char**)&conversion;
        // The long string goes first: the short one then reuses storage that held a heap buffer.
        foreach (string text in new[] { new string('x', 200), "abc" })
        {
            fixed (char* s = text)
                Module1.ConvertString(&conversion, s);
            // Text under 128 characters stays in the inline buffer at +4, while 200 characters go
            // to a heap buffer.
            Assert.Equal(text.Length < 128, *converted == (char*)((byte*)&conversion + 4));
            Assert.Equal(text, new string(*converted));
            Module1.FreeConvertedString(&conversion);
        }
        // A null input gives a null pointer, and ToManagedString turns that into null.
        Module1.ConvertString(&conversion, null);
        Assert.True(null == *converted);
        Assert.Null(Module1.ToManagedString(converted));
    }

    [Fact]
    public void ConversionBufferGoesBackInlineAndRejectsBadArguments()
    {
        char* inline = stackalloc char[8];
        char* buffer = inline;
        // Asking for 20 or 40 characters is more than the 8 inline ones and moves to heap memory;
        // asking for 4 brings the buffer back to the inline one.
        Module1.AllocConversionBuffer(&buffer, 20, inline, 8);
        Assert.True(inline != buffer);
        Module1.AllocConversionBuffer(&buffer, 40, inline, 8);
        Assert.True(inline != buffer);
        Module1.AllocConversionBuffer(&buffer, 4, inline, 8);
        Assert.True(inline == buffer);
        // A null buffer pointer, a negative length or a null inline buffer throws
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => Module1.AllocConversionBuffer(null, 4, null, 8));
        Assert.Throws<ArgumentException>(() => { char* b = null; Module1.AllocConversionBuffer(&b, -1, (char*)8, 8); });
        Assert.Throws<ArgumentException>(() => { char* b = null; Module1.AllocConversionBuffer(&b, 4, null, 8); });
    }

    // A string manager over the process heap, and a string of its with the given room.
    static ATL.CSimpleStringT NewString(ATL.CAtlStringMgr* manager, ATL.CWin32Heap* heap, string text, int allocated)
    {
        *(int*)((byte*)heap + 4) = (int)Module1.GetProcessHeap();
        *(int*)((byte*)manager + 4) = (int)heap;
        // The header's 16 bytes plus (allocated + 1) two-byte characters: for 100 that is 16 + 202
        // = 218 bytes, and HeapGetSize must report the same.
        int* data = (int*)Module1.HeapAllocate(heap, (uint)(16 + (allocated + 1) * 2));
        Assert.Equal((uint)(16 + (allocated + 1) * 2), Module1.HeapGetSize(heap, data));
        data[0] = (int)manager;
        data[1] = text.Length;
        data[2] = allocated;
        // A reference count of 1 means the data is not shared.
        data[3] = 1;
        fixed (char* s = text)
            Buffer.MemoryCopy(s, data + 4, (allocated + 1) * 2, (text.Length + 1) * 2);
        return new ATL.CSimpleStringT { pszData = (int)(data + 4) };
    }

    static int* Data(ATL.CSimpleStringT s) => (int*)s.pszData - 4;

    [Fact]
    public void StringBufferGrowsByHalfAndKeepsTheText()
    {
        ATL.CAtlStringMgr manager;
        ATL.CWin32Heap heap;
        ATL.CSimpleStringT str = NewString(&manager, &heap, "hello", 100);
        char* buffer = Module1.GetStringBuffer(&str, 101);
        // Asking for 101 when 100 are allocated grows the buffer by half, to 150. Asking for 400,
        // which is more than 1.5 × 150 = 225, gives exactly 400.
        Assert.Equal(150, Data(str)[2]);
        Assert.Equal("hello", new string(buffer));
        Module1.GetStringBuffer(&str, 400);
        Assert.Equal(400, Data(str)[2]);
        Module1.ReleaseStringData(&str);
    }

    [Fact]
    public void SharedStringDataIsCopiedOutBeforeWriting()
    {
        ATL.CAtlStringMgr manager;
        ATL.CWin32Heap heap;
        ATL.CSimpleStringT str = NewString(&manager, &heap, "shared", 10);
        int* shared = Data(str);
        // A count of 2 marks the data as shared. Writing then gets a fresh copy holding the
        // 6-character text with count 1, the shared block's count falls back to 1, and both blocks
        // are released at the end.
        shared[3] = 2;
        char* buffer = Module1.GetStringBuffer(&str, 4);
        Assert.True(shared != Data(str));
        Assert.Equal(1, shared[3]);
        Assert.Equal(1, Data(str)[3]);
        Assert.Equal(6, Data(str)[2]);
        Assert.Equal("shared", new string(buffer));
        Module1.ReleaseStringData(&str);
        str.pszData = (int)(shared + 4);
        Module1.ReleaseStringData(&str);
    }

    [Fact]
    public void FormattedLengthCountsWhatTheFormatGives()
    {
        fixed (char* format = "%d-%s", ab = "ab")
        {
            int* args = stackalloc int[] { 42, (int)ab };
            // Each argument takes a 4-byte slot. %d gives "42" (2), the dash is 1 and %s gives
            // "ab" (2), so 5 in all.
            Assert.Equal(5, Module1.GetFormattedLength(format, (sbyte*)args));
        }
        // "ab    |00042|he|   ff|0XFF": 6 + 1 + 5 + 1 + 2 + 1 + 5 + 1 + 4 = 26 characters.
        fixed (char* format = "%-6s|%05d|%.2s|%*x|%#X", ab = "ab", hello = "hello")
        {
            int* args = stackalloc int[] { (int)ab, 42, (int)hello, 5, 255, 255 };
            Assert.Equal(26, Module1.GetFormattedLength(format, (sbyte*)args));
        }
    }
}
