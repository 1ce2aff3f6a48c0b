/*
 * A player dictionary whose own indexer is blocked: using it fails to compile and would throw, so
 * entries are read through the base Dictionary indexer.
 */
using System.Collections.Generic;
using XControls.Xml;


public class EnemyData : Dictionary<int, PlayerData>
{
    public EnemyData():base()
    {
        
    }

    [System.Obsolete("use LevelInfo.enemies[i].Player",true)]
    public new PlayerData this[int id]
    {
        get 
        { 
            throw new System.ArgumentException("Obsolete, use LevelInfo.enemies");
        }
        set { throw new System.ArgumentException("Obsolete, use LevelInfo.enemies"); }

    }


}
