using LanleVo.Simulation;

// A market panel (the market's store or the storage) whose entries hand their item back when clicked.
public interface LibraryStorePanel
{
    void OnClick(MarketItem item);
}
