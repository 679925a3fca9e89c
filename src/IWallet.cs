/// <summary>
/// Minimal wallet contract: something that can receive a gold amount.
/// </summary>
public interface IWallet
{
    void AddGold(int count);
}
