// Stand-in for the TelemetryManagement library, which the server hosts but which is not part of
// this project: only the members that the module uses.
using System;
using System.Runtime.InteropServices;

namespace TelemetryManagement
{
    [Guid("5b0f6a52-8d3e-4c71-9a2f-3e61d4c8b907")]
    public class TelemetryManager : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class Request
    {
    }
}
