using System.Runtime.InteropServices;

// ATL string data (the 16-byte ATL.CStringData before the characters: +0 string manager, +4 length,
// +8 allocated length, +12 reference count) and the HRESULT errors the module raises.
internal unsafe partial class Module1
{
    /// <summary>
    /// Raises a failing HRESULT as the managed exception it maps to: E_OUTOFMEMORY,
    /// E_INVALIDARG, E_FAIL.
    /// </summary>
    internal static void ThrowHResult(int hr)
    {
        Marshal.ThrowExceptionForHR(hr);
    }

    /// <summary>
    /// Releases the string's data; the last reference frees it on its string manager's heap.
    /// </summary>
    internal static void ReleaseStringData(ATL.CSimpleStringT* p)
    {
        ATL.CStringData* pData = ((ATL.CStringData*)((*((int*)p)) - 16));
        if (0 >= System.Threading.Interlocked.Decrement(ref *((int*)(((int)pData) + 12))))
            HeapRelease(StringDataHeap(pData), pData);
    }

    /// <summary>
    /// Copies shared data into a new block of its own with room for nLength characters, and
    /// releases the shared one.
    /// </summary>
    internal static void ForkStringData(ATL.CSimpleStringT* p, int nLength)
    {
        ATL.CStringData* pOldData = ((ATL.CStringData*)((*((int*)p)) - 16));
        int nOldLength = *((int*)(((int)pOldData) + 4));
        ATL.CStringData* pNewData = ((ATL.CStringData*)HeapAllocate(StringDataHeap(pOldData), (uint)(16 + ((nLength + 1) * 2))));
        if (null == pNewData)
            ThrowOutOfMemory();
        *((int*)pNewData) = *((int*)pOldData);
        *((int*)(((int)pNewData) + 4)) = nOldLength;
        *((int*)(((int)pNewData) + 8)) = nLength;
        *((int*)(((int)pNewData) + 12)) = 1;
        // The text and its terminator, as far as the new block holds them.
        int nCharsToCopy = ((nOldLength < nLength) ? nOldLength : nLength) + 1;
        CopyMemorySafe(((void*)(((int)pNewData) + 16)), (uint)(nCharsToCopy * 2), ((void*)(((int)pOldData) + 16)), (uint)(nCharsToCopy * 2));
        ReleaseStringData(p);
        *((int*)p) = ((int)pNewData) + 16;
    }

    /// <summary>
    /// Grows the string's own block to nLength characters, keeping the text.
    /// </summary>
    internal static void ReallocStringData(ATL.CSimpleStringT* p, int nLength)
    {
        ATL.CStringData* pOldData = ((ATL.CStringData*)((*((int*)p)) - 16));
        ATL.CWin32Heap* heap = StringDataHeap(pOldData);
        ATL.CStringData* pNewData = ((ATL.CStringData*)HeapReAlloc(((void*)(*((int*)(((int)heap) + 4)))), 0U, pOldData, (uint)(16 + ((nLength + 1) * 2))));
        if (null == pNewData)
            ThrowOutOfMemory();
        *((int*)(((int)pNewData) + 8)) = nLength;
        *((int*)p) = ((int)pNewData) + 16;
    }

    // The Win32 heap of the string manager that owns the data (ATL.CAtlStringMgr +4).
    internal static ATL.CWin32Heap* StringDataHeap(ATL.CStringData* pData)
    {
        return (ATL.CWin32Heap*)(*((int*)((*((int*)pData)) + 4)));
    }
}
