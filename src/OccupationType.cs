/*
 * Kinds of activity a team can be busy with; Undefined is the zero default.
 */
using XControls.Xml;

public enum OccupationType
{
    Undefined = 0,
    PvpSession = 1,
    WarDefender = 2,
    Mining = 3,
    Training = 4
}
