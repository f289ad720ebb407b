/*
 * Declares the ActionType enum, whose three constants are numbered 0 to 2 in order.
 */
namespace Tamagochi
{
    public enum ActionType
    {
        ACTION_CLICK,
        ACTION_DRAG,
        ACTION_STAY
    }
}
