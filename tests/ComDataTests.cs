/*
 * Exercises Module1's COM data helpers on hand-built inputs: safe array descriptors, the checked
 * copy, the growable array, locks, handles, GC root holders, GUID helpers and the mapping from
 * HRESULTs to exceptions. Descriptors and arrays are carved from calloc so their fields sit at the
 * byte offsets the helpers read. Locks are tested by entering from a second thread and watching
 * whether that thread can finish.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Xunit;

public unsafe class ComDataTests
{
    // A safe array descriptor as OLEAUT32 lays it out: 16 bytes before it hold the IID or VARTYPE.
    static tagSAFEARRAY* NewSafeArray(ushort features, int vartype, int locks)
    {
        // 40 bytes: 16 in front of the descriptor and 24 for the descriptor itself. The vartype
        // goes at -4 from the descriptor, the feature bits at +2 and the lock count at +8.
        byte* block = (byte*)Module1.calloc(1U, 40U);
        *(int*)(block + 12) = vartype;
        *(ushort*)(block + 18) = features;
        *(int*)(block + 24) = locks;
        return (tagSAFEARRAY*)(block + 16);
    }

    [Fact]
    public void DispatchArrayWithIidReadsAsDispatch()
    {
        ushort vt = 0;
        // Feature bits 0x440 give 9 and 0x40 alone gives 13, while 0x480 reads the stored vartype
        // 13 at -4. With no feature bit the call fails with 0x80020008 and leaves vt unchanged.
        Assert.Equal(0, Module1.GetSafeArrayVartype(NewSafeArray(0x440, 0, 0), &vt));
        Assert.Equal(9, vt);
        Assert.Equal(0, Module1.GetSafeArrayVartype(NewSafeArray(0x40, 0, 0), &vt));
        Assert.Equal(13, vt);
        Assert.Equal(0, Module1.GetSafeArrayVartype(NewSafeArray(0x480, 13, 0), &vt));
        Assert.Equal(13, vt);
        vt = 13;
        Assert.Equal(unchecked((int)0x80020008), Module1.GetSafeArrayVartype(NewSafeArray(0, 0, 0), &vt));
        Assert.Equal(13, vt);
    }

    [Fact]
    public void DestroySafeArrayClearsThePointerOnlyWhenDestroyed()
    {
        ATL.CComSafeArrayBase holder = new ATL.CComSafeArrayBase { psa = (int)NewSafeArray(0x80, 3, 1) };
        // With one lock, destruction succeeds and the holder is cleared. With two, it fails with
        // 0x8002000D and keeps the pointer, and the same call on that holder then succeeds.
        Assert.Equal(0, Module1.DestroySafeArray(&holder));
        Assert.Equal(0, holder.psa);
        holder.psa = (int)NewSafeArray(0x80, 3, 2);
        Assert.Equal(unchecked((int)0x8002000D), Module1.DestroySafeArray(&holder));
        Assert.NotEqual(0, holder.psa);
        Assert.Equal(0, Module1.DestroySafeArray(&holder));
        Assert.Equal(0, holder.psa);
    }

    [Fact]
    public void CopyMemorySafeChecksItsArguments()
    {
        long source = 0x0102030405060708, destination = 0;
        // Errors come back as codes that are also stored in *_errno(): 22 for a null pointer with
        // a non-zero size, and 34 when the destination is smaller than the source. In both cases
        // destination stays 0.
        Assert.Equal(0, Module1.CopyMemorySafe(null, 0U, null, 0U));
        Assert.Equal(22, Module1.CopyMemorySafe(null, 8U, &source, 8U));
        Assert.Equal(22, *Module1._errno());
        Assert.Equal(22, Module1.CopyMemorySafe(&destination, 8U, null, 8U));
        Assert.Equal(34, Module1.CopyMemorySafe(&destination, 4U, &source, 8U));
        Assert.Equal(34, *Module1._errno());
        Assert.Equal(0L, destination);
        Assert.Equal(0, Module1.CopyMemorySafe(&destination, 8U, &source, 8U));
        Assert.Equal(source, destination);
    }

    [Fact]
    public void ArrayGrowsByDoublingAndRefusesItsOwnElementWhenGrowing()
    {
        var array = (ATL.CSimpleArray<ushort>*)Module1.calloc(1U, 12U);
        int* fields = (int*)array;
        // For four adds the capacity goes 1, 2, 4, 4, doubling only when full.
        for (ushort i = 1; i <= 4; i++)
        {
            Assert.Equal(1, Module1.AddArrayElement(array, &i));
            Assert.Equal(i == 3 ? 4 : i, fields[2]);
        }
        ushort* elements = (ushort*)fields[0];
        Assert.Equal(new ushort[] { 1, 2, 3, 4 }, new[] { elements[0], elements[1], elements[2], elements[3] });
        // Adding an element that lives in the array's own storage, while the array is full, throws
        // COMException and leaves the count at 4.
        Assert.Throws<COMException>(() => Module1.AddArrayElement(array, (ushort*)fields[0]));
        Assert.Equal(4, fields[1]);
        Module1.free((void*)fields[0]);
        Module1.free(array);
    }

    static Thread EnterOnOtherThread(void* cs)
    {
        // The thread can finish only once it gets into the section, so a Join that times out shows
        // the section is held.
        var thread = new Thread(() => { Module1.EnterCriticalSection((_RTL_CRITICAL_SECTION*)cs); Module1.LeaveCriticalSection((_RTL_CRITICAL_SECTION*)cs); });
        thread.Start();
        return thread;
    }

    [Fact]
    public void LocksEnterAndLeaveOnce()
    {
        ATL.CComCriticalSection cs;
        Assert.Equal(0, Module1.InitCriticalSection(&cs));
        ATL.CComCritSecLock<ATL.CComAutoCriticalSection> holder;
        Module1.InitCritSecLock(&holder, &cs, true);
        Thread other = EnterOnOtherThread(&cs);
        Assert.False(other.Join(300));
        // The second release does nothing, so the section is left exactly once and the other
        // thread gets in.
        Module1.ReleaseCritSecLock(&holder);
        Module1.ReleaseCritSecLock(&holder);
        Assert.True(other.Join(3000));

        // The pool lock's section lies 4 bytes into the block that p points to: 7 ints cover 4 +
        // 24 bytes, and the section is set up at pool + 1.
        int* pool = stackalloc int[7];
        Assert.Equal(0, Module1.InitCriticalSection((ATL.CComCriticalSection*)(pool + 1)));
        Module1.EnterCriticalSection((_RTL_CRITICAL_SECTION*)(pool + 1));
        other = EnterOnOtherThread(pool + 1);
        Assert.False(other.Join(300));
        ATL.AtlAutoThreadPoolCriticalSection poolLock = new ATL.AtlAutoThreadPoolCriticalSection { p = (int)pool };
        Module1.LeaveThreadPoolLock(&poolLock);
        Assert.True(other.Join(3000));

        ATL.CComGlobalsThreadModel globals = default;
        // On success the byte at +44 is set to 1.
        Assert.Equal(0, Module1.InitGlobalsLock(&globals));
        Assert.Equal(1, *((byte*)&globals + 44));
    }

    [Fact]
    public void AtlHandleIsClosedOnce()
    {
        ATL.CHandle handle = new ATL.CHandle { h = (int)Module1.CreateEventW(null, 0, 0, null) };
        // Closing zeroes h, so a second close sees 0 and changes nothing.
        Module1.CloseAtlHandle(&handle);
        Assert.Equal(0, handle.h);
        Module1.CloseAtlHandle(&handle);
        Assert.Equal(0, handle.h);
    }

    internal class TrackedManager : TelemetryManagement.TelemetryManager, IDisposable
    {
        /// <summary>
        /// Records calls to the explicit IDisposable.Dispose, so tests can see when a holder
        /// disposes its manager.
        /// </summary>
        internal bool Disposed;
        void IDisposable.Dispose() => Disposed = true;
    }

    [Fact]
    public void HoldersKeepAndReplaceTheirObjects()
    {
        var request = new TelemetryManagement.Request();
        msclr.auto_gcroot<TelemetryManagement.Request, TelemetryManagement.Request> requestRoot;
        // The request holder is attached, read back and checked, then freed, which leaves its
        // handle at 0.
        Module1.AttachRequest(&requestRoot, request);
        Assert.Same(request, Module1.GetRequest(&requestRoot));
        Assert.True(Module1.HasRequest(&requestRoot));
        Module1.FreeRequestHandle((b.auto_gcroot_holder<TelemetryManagement.Request>*)&requestRoot);
        Assert.Equal(0, requestRoot.handle);

        TrackedManager first = new TrackedManager(), second = new TrackedManager();
        msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager> managerRoot;
        Module1.AttachManager(&managerRoot, first);
        // Assigning a new object disposes the old one. Assigning the object already held keeps it
        // and does not dispose it.
        Module1.AssignManager(&managerRoot, second);
        Assert.True(first.Disposed);
        Module1.AssignManager(&managerRoot, second);
        Assert.False(second.Disposed);
        Assert.Same(second, Module1.GetManager(&managerRoot));
        Module1.FreeManagerHandle((b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>*)&managerRoot);
    }

    [Fact]
    public void GuidsCompareAndConvert()
    {
        Guid unknown = new Guid("00000000-0000-0000-c000-000000000046");
        Guid factory = new Guid("00000001-0000-0000-c000-000000000046");
        Guid other = new Guid("00000000-0000-0000-c000-000000000047");
        // These helpers return 1 or 0 rather than bool. The GUIDs compared differ only in Data1 or
        // in their last byte.
        Assert.Equal(1, Module1.IsEqualIUnknown((_GUID*)&unknown));
        Assert.Equal(0, Module1.IsEqualIUnknown((_GUID*)&factory));
        Assert.Equal(1, Module1.InlineIsEqualGUID((_GUID*)&unknown, (_GUID*)&unknown));
        Assert.Equal(0, Module1.InlineIsEqualGUID((_GUID*)&unknown, (_GUID*)&other));
        Guid g = Guid.NewGuid();
        // A random Guid comes back unchanged, which relies on _GUID and Guid sharing a 16-byte
        // layout.
        Assert.Equal(g, Module1.ToManagedGuid((_GUID*)&g));
    }

    [Fact]
    public void FailingHresultsRaiseTheirExceptions()
    {
        // 0x80070057 becomes ArgumentException, while 0x80004005 comes back as a COMException
        // carrying the same code.
        Assert.Throws<OutOfMemoryException>(() => Module1.ThrowOutOfMemory());
        Assert.Throws<ArgumentException>(() => Module1.ThrowHResult(unchecked((int)0x80070057)));
        Assert.Equal(unchecked((int)0x80004005), Assert.Throws<COMException>(() => Module1.ThrowHResult(unchecked((int)0x80004005))).ErrorCode);
    }
}
