/// <summary>
/// Numbers five positions contiguously from 0 to 4, so they can index a five-slot array.
/// </summary>
public enum PlayersInMatch
{
     goalkeeper = 0,
     defender_1 = 1,
     defender_2 = 2,
     forward_1 = 3,
     forward_2 = 4
}
