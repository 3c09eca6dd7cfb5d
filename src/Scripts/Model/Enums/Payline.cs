/*
 * Names five paylines: three rows, and two lines that cross them.
 */
namespace Assets.Model.Enums
{
    public enum Payline
    {
        Top,
        Middle,
        Bottom,
        TopCross,
        BottomCross
    }
}
