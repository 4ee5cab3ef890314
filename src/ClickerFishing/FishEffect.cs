namespace ClickerFishing
{
    /// <summary>
    /// A gold fish effect showing a rare fish. It is instantiated for each catch, so it destroys
    /// itself when the flight ends.
    /// </summary>
    public class FishEffect : GoldFishEffect
    {
        public void Init(UniqueFishManager.UniqueFishType type)
        {
            spriteRenderer.sprite = UI.UIManager.Instance.uniqueFishGallery.GetConfig(type).sprite;
            destroyOnComplete = true;
        }
    }
}
