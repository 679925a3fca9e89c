using System;
using System.Collections.Generic;

using Core;

using Newtonsoft.Json;

/// <summary>
/// A timed sale from the shop config: the discount product is sold in place of the discounted (regular) product
/// between the start and the end time.
/// </summary>
public class DiscountData
{
    [JsonIgnore] public int DiscountPercent { get { return _discountPercent; } }
    [JsonIgnore] public IProductModel DiscountProductModel { get; private set; }
    [JsonIgnore] public IProductModel DiscountedProductModel { get; private set; }

    [JsonProperty] private string _discountProductId;
    [JsonProperty] private string _discountedProductId;
    [JsonProperty] private int _discountPercent;
    [JsonProperty] private DateTime _startTime;
    [JsonProperty] private DateTime _endTime;

    /// <summary>
    /// Finds the two products of the sale among the shop's products.
    /// </summary>
    public void Bind(List<IProductModel> products)
    {
        DiscountProductModel = products.Find(p => p.ID == _discountProductId);
        DiscountedProductModel = products.Find(p => p.ID == _discountedProductId);
    }

    public bool IsAvailable()
    {
        DateTime now = DateTime.Now;
        return DiscountProductModel != null && DiscountedProductModel != null && now >= _startTime && now < _endTime;
    }

    public TimeSpan GetTimeToEnd()
    {
        TimeSpan left = _endTime - DateTime.Now;
        return left > TimeSpan.Zero ? left : TimeSpan.Zero;
    }

    /// <summary>
    /// hh:mm:ss, hours counted past 24.
    /// </summary>
    public static string GetFormattedTimer(TimeSpan time)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
    }
}
