// Stand-in for JsonNet.PrivateSettersContractResolvers: a Json.NET contract resolver that also writes properties with private setters.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JsonNet.PrivateSettersContractResolvers
{
    public class PrivateSetterContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty prop = base.CreateProperty(member, memberSerialization);
            if (!prop.Writable && member is PropertyInfo pi)
                prop.Writable = pi.GetSetMethod(true) != null;
            return prop;
        }
    }
}
