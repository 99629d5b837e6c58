/*
 * Names eight dot states, numbered zero through seven in declared order.
 */
namespace FenraNo.DotScrollbar
{
    public enum SiEDotPresenterStates
    {
        /// <summary>
        /// Being zero, this is the value of any unassigned state.
        /// </summary>
        Unkown,
        Green,
        Yellow,
        Red,
        Blue,
        Gray,
        White,
        Black
    }
}
