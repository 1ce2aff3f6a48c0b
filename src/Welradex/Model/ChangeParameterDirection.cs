/*
 * Three change directions: Increase is 0, Decrease is 1 and Any is 2.
 */
namespace Welradex.Model
{
    public enum ChangeParameterDirection
    {
        Increase = 0,
        Decrease = 1,
        Any = 2
    }
}
