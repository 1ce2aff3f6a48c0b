/// <summary>
/// Screens list
/// </summary>
public enum Screens
{
    None,
    Lobby,
    MenuInterface,
    Prematch1,
    Prematch2,
    ComingSoonScreen,
    AftermatchWnd,
    TeamScreen,
    UIController,
    PlayerProfile,
    ServerSide,
    GamerProfile,
    Storage,
    CristalShop,
    ExchangeShop,
    ExchangeEnergyShop,
    TeamScreenApplyXP,
    ExchangeSkillEnergyShop,
    StandartErrorScreen,
    PVP_AfterMatch,
    PVP_Main,
    PVP_SessionEnd,
    Offers,
    SingleOffer,
    Chests
}
