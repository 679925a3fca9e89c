using UnityEngine;

namespace Core
{
    /// <summary>
    /// Интерфейс получения данных
    /// </summary>
    /// <typeparam name="T">Тип данных</typeparam>
    public interface IDataService<T>
    {
        T GetData();
    }
}
