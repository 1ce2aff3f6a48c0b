/*
 * Plain data record of a mining entry's id, iteration count and premium level id.
 */
using UnityEngine;
using XControls.Xml;

public class Mining
{
  public int Id;
  public int IterationCount;
  public int RequiredPremiumLevelId;
}
