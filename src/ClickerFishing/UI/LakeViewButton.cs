/*
 * A lake view button that adds nothing to the ViewButton it extends.
 */
namespace ClickerFishing.UI {
    public class LakeViewButton : ViewButton { }
}
