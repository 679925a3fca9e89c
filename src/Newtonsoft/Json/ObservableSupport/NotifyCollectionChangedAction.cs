/*
 * The kind of collection change: add, remove, replace, move or reset, with Add as 0.
 */
using System.Linq.Expressions;
using System.Runtime.Serialization.Formatters.Binary;

namespace Newtonsoft.Json.ObservableSupport
{
	public enum NotifyCollectionChangedAction
	{
		Add,
		Remove,
		Replace,
		Move,
		Reset
	}
}
