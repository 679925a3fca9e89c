/*
 * Per-item purchase record saved with Json.NET: the last buy time and the purchase count, both
 * read-only from outside and replaced together by Update.
 */
using Newtonsoft.Json;

namespace Shop.Data
{
    public class ItemSaveData
    {
        #region Вычисляемые свойства

        [JsonIgnore] public int LastBuyTime { get { return _lastBuyTime; } }
        [JsonIgnore] public int PurchasesCount { get { return _purchasesCount; } }        

        #endregion

        #region Сериализуемые поля ---------------------------------------------------

        [JsonProperty] int _lastBuyTime;
        [JsonProperty] int _purchasesCount;

        #endregion

        public void Update(int buyTime, int purchasesCount)
        {
            _lastBuyTime = buyTime;
            _purchasesCount = purchasesCount;
        }
    }
}
