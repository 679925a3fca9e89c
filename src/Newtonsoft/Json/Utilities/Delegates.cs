using System.Reflection.Emit;
#if !(NETFX_CORE || ASPNETCORE50 || PORTABLE40 || PORTABLE)
using System.Security.Permissions;
#endif
using Newtonsoft.Json.Serialization;
using System.Linq.Expressions;
using Newtonsoft.Json;

namespace Newtonsoft.Json.Utilities
{
    internal delegate T Creator<T>();

    internal delegate TResult MethodCall<T, TResult>(T target, params object[] args);
}
