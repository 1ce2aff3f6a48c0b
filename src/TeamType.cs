/*
 * Team kinds as bit flags, so values such as Pvp | Mining combine into one value.
 */
using System;

using XControls.Xml;

[Flags]
public enum TeamType{
    
    Regular = 1,

    WarBattle = 2,

    WarDefender = 4,

    Pvp = 8,
    
    Mining = 16,
    
    Training = 32
}
