namespace Core
{
    /// <summary>
    /// Where the store sends the player after a purchase.
    /// </summary>
    public enum PurchaseRedirect : byte
    {
        None = 0,
    }
}
