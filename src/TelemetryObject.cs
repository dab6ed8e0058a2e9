using System;
using System.Threading;

// The COM object that the server serves: +0 vtable (IUnknown), +4 reference count, +8 the
// TelemetryManager it holds (msclr.auto_gcroot). It keeps the module locked while it lives.
internal unsafe partial class Module1
{
    internal static readonly int* telemetryObjectVtable = MakeVtable(new QueryInterfaceProc(ObjectQueryInterface), new RefCountProc(ComAddRef), new RefCountProc(ObjectRelease));

    // Creates the object (not aggregated) and asks it for riid.
    internal static int CreateObjectInstance(void* pv, _GUID* riid, void** ppv)
    {
        *ppv = null;
        int* obj = (int*)@new(12U);
        if (null == obj)
            return -2147024882;
        obj[0] = (int)telemetryObjectVtable;
        obj[1] = 1;
        AttachManager(((msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>*)(obj + 2)), new TelemetryManagement.TelemetryManager());
        fixed (TelemetryModule* module = &_AtlModule)
            LockServer((ATL.CAtlExeModule*)module);
        // The creation reference is dropped after the query, so a failed query destroys it.
        int hr = ObjectQueryInterface(obj, riid, ppv);
        ObjectRelease(obj);
        return hr;
    }

    // Creates the object inside an outer object: only IUnknown can be asked for.
    internal static int CreateAggregatedInstance(void* pv, _GUID* riid, void** ppv)
    {
        if (0 == IsEqualIUnknown(riid))
        {
            *ppv = null;
            return -2147221232;
        }
        return CreateObjectInstance(pv, riid, ppv);
    }

    internal static int ObjectQueryInterface(int* self, _GUID* riid, void** ppv)
    {
        if (0 == IsEqualIUnknown(riid))
        {
            *ppv = null;
            return -2147467262;
        }
        ComAddRef(self);
        *ppv = self;
        return 0;
    }

    // The last Release lets the manager go (disposed), unlocks the module and frees the object.
    internal static uint ObjectRelease(int* self)
    {
        int count = Interlocked.Decrement(ref self[1]);
        if (0 == count)
        {
            msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>* manager = ((msclr.auto_gcroot<TelemetryManagement.TelemetryManager, TelemetryManagement.TelemetryManager>*)(self + 2));
            AssignManager(manager, null);
            FreeManagerHandle(((b.auto_gcroot_holder<TelemetryManagement.TelemetryManager>*)manager));
            fixed (TelemetryModule* module = &_AtlModule)
                UnlockServer((ATL.CAtlExeModule*)module);
            delete(self, 12U);
        }
        return (uint)count;
    }
}
