/*
 * Enumerates keys for interface elements such as bars, buttons, icons, and the first research and
 * design buttons.
 */
namespace Lorlara.UI
{
    public enum UIKey
    {
        ButtonBar,
        ButtonButton,
        CharacterButton,
        CoinBar,
        DesignButton,
        OptionsButton,
        QueBar,
        SheepButton,
        ShopButton,
        WoolIcon,
        XpBar,
        Packs,
        Boost,
        FirstResearchButton,
        CharacterExit,
        FirstDesignButton
    }
}
