// The types that the C++/CLI runtime supplied to the module: its start-up state, the handle
// holders, and the exceptions and unload hook of the module's start-up code.
using System;
using System.Collections.Generic;

internal enum Progress { m_progress_none }

internal enum __scrt_native_startup_state { uninitialized }

internal class ModuleLoadException : Exception
{
    internal ModuleLoadException(string message) : base(message) { }
    internal ModuleLoadException(string message, Exception innerException) : base(message, innerException) { }
}

internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
    internal Exception NestedException { get; }

    internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
        : base(message, innerException)
    {
        NestedException = nestedException;
    }
}

/// <summary>
/// Calls each handler once, last added first, when the AppDomain unloads or the process exits.
/// </summary>
internal class ModuleUninitializer
{
    internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();
    private readonly Stack<EventHandler> handlers = new Stack<EventHandler>();

    private ModuleUninitializer()
    {
        AppDomain.CurrentDomain.DomainUnload += Uninitialize;
        AppDomain.CurrentDomain.ProcessExit += Uninitialize;
    }

    internal void AddHandler(EventHandler handler)
    {
        lock (handlers)
            handlers.Push(handler);
    }

    private void Uninitialize(object sender, EventArgs e)
    {
        lock (handlers)
            while (0 != handlers.Count)
                handlers.Pop()(sender, e);
    }
}

namespace b
{
    internal struct auto_gcroot_holder<T> { internal int handle; }
    internal class ThisModule { }
}

namespace msclr
{
    internal struct auto_gcroot<T, U> { internal int handle; }
}

namespace msclr.interop.details
{
    internal struct auto_delete_var<T> { internal int p; }
}
