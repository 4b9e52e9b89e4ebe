/*
 * Checks that the car info, level and unlock tables load from JSON, that reloading keeps the same
 * array, and that id lookups return the matching row, or null and int.MaxValue for unknown ids.
 * Parallel runs are off because the tests share static singletons and Console.Out.
 */
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ConfigTests
{
    [Fact]
    public void TablesLoadOnceAndLookupsFindById()
    {
        CarInfoItem.LoadJson();
        CarLevelItem.LoadJson();
        CarUnlockItem.LoadJson();
        var levels = CarLevelItem.items;
        CarLevelItem.LoadJson();
        Assert.Same(levels, CarLevelItem.items);

        Assert.True(CarInfoItem.items.Length >= 9);
        Assert.Equal("Silver 5", CarLevelItem.GetCarLevel(6).grade);
        Assert.Equal(1, CarLevelItem.GetCarLevel(6).upgrade);
        Assert.Null(CarLevelItem.GetCarLevel(99));
        Assert.Equal(5000, CarUnlockItem.GetCarUnlockItem(4).condition);
        Assert.Equal(0, CarUnlockItem.GetCarUnlockItem(2).condition);
        Assert.Equal(int.MaxValue, CarUnlockItem.GetCarUnlockItemIndex(99));
        Assert.Null(CarUnlockItem.GetCarUnlockItem(99));
    }
}
