/*
 * Checks that AddMoney refuses spending more coins than held, leaving the count unchanged, and
 * accepts smaller spends.
 */
using Xunit;

public class LootBagTests
{
    [Fact]
    public void SpendingMoreCoinsThanHeldIsRefused()
    {
        LootBag._scCount = 200;
        Assert.False(LootBag.AddMoney(-250));
        Assert.Equal(200, LootBag._scCount);
        Assert.True(LootBag.AddMoney(-50));
        Assert.Equal(150, LootBag._scCount);
    }
}
