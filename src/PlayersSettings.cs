/*
 * Holds per-region integer settings keyed by GameStates for upper and lower forwards, defenders
 * and the goalkeeper. PlayersSettings collects a list of these region settings.
 */
using System.Collections.Generic;
using Welradex.Model;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class PlayersSettings
{
    [SerializeField]
    public List<PlayersRegionsSettings> RegionsSettingses = new List<PlayersRegionsSettings>();
}

[ExecuteInEditMode]
public class PlayersRegionsSettings : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it stays null until an instance has started, and the last instance to start
    /// wins.
    /// </summary>
    public static PlayersRegionsSettings Instance;
    [SerializeField]
    public string JustString;
    [SerializeField]
    public Dictionary<GameStates, int> FwdUp = new Dictionary<GameStates, int>();
    [SerializeField]
    public Dictionary<GameStates, int> FwdDown = new Dictionary<GameStates, int>();
    [SerializeField]
    public Dictionary<GameStates, int> DefenderUp = new Dictionary<GameStates, int>();
    [SerializeField]
    public Dictionary<GameStates, int> DefenderDown = new Dictionary<GameStates, int>();
    [SerializeField]
    public Dictionary<GameStates, int> GoalKeeper = new Dictionary<GameStates, int>();

    private void Start()
    {
        Instance = this;
    }

    private void Update()
    {
        
    }
}
