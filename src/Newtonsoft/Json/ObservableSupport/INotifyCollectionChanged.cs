/*
 * Exposes a CollectionChanged event that carries a sender and the collection change arguments.
 */
using System.Linq.Expressions;
using System.Runtime.Serialization.Formatters.Binary;

namespace Newtonsoft.Json.ObservableSupport
{
	public interface INotifyCollectionChanged
	{
		event NotifyCollectionChangedEventHandler CollectionChanged;
	}
}
