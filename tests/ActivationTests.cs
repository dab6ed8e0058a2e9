/*
 * Drives the module's class object in-process as a COM client would. Each test starts the server
 * on a thread of its own with a 1000 ms time-out, creates or locks objects, and checks that the
 * server outlives them and then ends by itself with 0. Dispose ends any server a failing test left
 * running. Objects are called through raw stdcall vtable slots: in the IUnknown layout, slot 0 is
 * QueryInterface and slot 2 is Release.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

public unsafe class ActivationTests : IDisposable
{
    public void Dispose() => TestServer.Stop();

    static Guid clsid = typeof(TelemetryManagement.TelemetryManager).GUID;
    static Guid iidUnknown = new Guid("00000000-0000-0000-c000-000000000046");
    static Guid iidClassFactory = new Guid("00000001-0000-0000-c000-000000000046");

    // A client on this thread: CoCreateInstance for the class id, as a COM client asks for it.
    static int Create(void* outer, Guid iid, void** ppv)
    {
        fixed (Guid* pClsid = &clsid)
            return Module1.CoCreateInstance((_GUID*)pClsid, (IUnknown*)outer, 4U, (_GUID*)&iid, ppv);
    }

    static void** Vtable(void* p) => *(void***)p;
    static uint Release(void* p) => ((delegate* unmanaged[Stdcall]<void*, uint>)Vtable(p)[2])(p);

    [Fact]
    public void ClientObjectHoldsAManagerAndKeepsTheServerUntilItsLastRelease()
    {
        Task<int> run = TestServer.Start(1000);
        void* obj;
        Assert.Equal(0, Create(null, iidUnknown, &obj));
        // The created object holds its manager 8 bytes in. Swapping in a TrackedManager shows when
        // the last Release disposes it.
        var holder = (msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>*)((byte*)obj + 8);
        Assert.IsType<TelemetryManagement.TelemetryManager>(Module1.GetManager(holder));
        var manager = new ComDataTests.TrackedManager();
        Module1.AssignManager(holder, manager);
        // While the object lives, the server must keep running even past its 1000 ms time-out.
        Assert.False(run.Wait(1500));
        Assert.Equal(0U, Release(obj));
        Assert.True(manager.Disposed);
        Assert.True(run.Wait(3000));
        Assert.Equal(0, run.Result);
    }

    [Fact]
    public void ObjectAnswersOnlyIUnknown()
    {
        Task<int> run = TestServer.Start(1000);
        void* obj, other = (void*)1;
        Assert.Equal(0, Create(null, iidUnknown, &obj));
        // Asking for anything but IUnknown fails with 0x80004002, and the out pointer, preset to
        // 1, is nulled.
        Assert.Equal(unchecked((int)0x80004002), Create(null, iidClassFactory, &other));
        Assert.True(null == other);
        Guid iid = iidClassFactory;
        other = (void*)1;
        Assert.Equal(unchecked((int)0x80004002), ((delegate* unmanaged[Stdcall]<void*, Guid*, void**, int>)Vtable(obj)[0])(obj, &iid, &other));
        Assert.True(null == other);
        Release(obj);
        Assert.True(run.Wait(3000));
    }

    [Fact]
    public void AggregationAsksOnlyForIUnknown()
    {
        Task<int> run = TestServer.Start(1000);
        void* outer = (void*)0x1234, obj;
        // With a non-null outer, asking for anything but IUnknown fails with 0x80040110 and clears
        // obj.
        Assert.Equal(unchecked((int)0x80040110), Create(outer, iidClassFactory, &obj));
        Assert.True(null == obj);
        Assert.Equal(0, Create(outer, iidUnknown, &obj));
        Release(obj);
        Assert.True(run.Wait(3000));
    }

    [Fact]
    public void FactoryLockKeepsTheServerUntilUnlocked()
    {
        Task<int> run = TestServer.Start(1000);
        // The class factory pointer is kept at +92 of the module; slot 4 of its vtable takes 1 to
        // lock and 0 to unlock.
        void* factory = (void*)(*(int*)((byte*)TestServer.Module + 92));
        var lockServer = (delegate* unmanaged[Stdcall]<void*, int, int>)Vtable(factory)[4];
        Assert.Equal(0, lockServer(factory, 1));
        Assert.False(run.Wait(1500));
        Assert.Equal(0, lockServer(factory, 0));
        Assert.True(run.Wait(3000));
        Assert.Equal(0, run.Result);
    }

    [Fact]
    public void ClassThatIsNotRegisteredIsNotCreated()
    {
        void* obj;
        // No server is started here, so the class is not registered and creation fails.
        Assert.Equal(unchecked((int)0x80040154), Create(null, iidUnknown, &obj));
    }
}
