/*
 * A contract for anything that reacts to a button press through one method.
 */
namespace ClickerFishing.UI
{
    public interface IButton
    {
        void OnButtonPressed();
    }
}
