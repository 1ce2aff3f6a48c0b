/*
 * Numbers states contiguously from StartGame 0 to Goal 17, and lettered substates such as S2A take
 * the next integers after their parent.
 */
namespace Welradex.Model
{
    public enum GameStates
    {
        StartGame = 0,

        S1 = 1,
        S2 = 2,
        S2A = 3,
        S2B = 4,
        S3 = 5,
        S3A = 6,
        S3B = 7,
        S3C = 8,
        S4 = 9,
        S5 = 10,
        S6 = 11,
        S6A = 12,
        S6B = 13,
        S7 = 14,
        S8 = 15,
        S9 = 16,

        Goal = 17,
    }
}
