/*
 * Exposes a PropertyChanging event that carries the sender and the arguments for a pending
 * property change.
 */
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization.Formatters.Binary;

namespace Newtonsoft.Json.ObservableSupport
{
    public interface INotifyPropertyChanging
    {
        event PropertyChangingEventHandler PropertyChanging;
    }
}
