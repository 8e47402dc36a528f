/// <summary>
/// Holds a viewer's coin balance and adds coins through NumberUtils.AddWithoutOverflowing.
/// </summary>
public class TwitchWatcherInfo {
    public int Coins;

    public void AddCoinsWithoutOverflowing(int amount) {
        Coins = NumberUtils.AddWithoutOverflowing(Coins, amount);
    }
}
