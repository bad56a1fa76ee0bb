using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The lobby's main screen: the player's name, gold, energy, PRO mark and avatar, the online
/// count, the category buttons and the roulette of games. The manager writes the labels.
/// </summary>
public class UIScreenMain : UIScreen
{
    public static UIScreenMain runtime = null;

    public UILabel txtNumGamers;
    public UILabel lbl_playerName;
    public UILabel lbl_playerGold;
    public UILabel lbl_playerEnergy;
    public UILabel lbl_playerName_Pro;
    public UISprite AvaBorder;
    public UITexture _ava;

    public BonusPage BonusPage;
    public GameRoulette roulette;

    /// <summary>
    /// The category buttons; the first one starts selected.
    /// </summary>
    public List<GameRow_TypeButton> typeButtons = new List<GameRow_TypeButton>();

    void Awake()
    {
        runtime = this;
    }

    void Start()
    {
        // Each button shows how many games its category holds on the roulette.
        foreach (GameRow_TypeButton button in typeButtons)
        {
            button.UpdateInfo(roulette.items.Count(a => a.gameType == button.type));
            button.Deselect(true);
        }

        if (typeButtons.Count > 0)
        {
            typeButtons[0].Select(true);
            roulette.ShowCategory(typeButtons[0].type);
        }
    }

    /// <summary>
    /// A category button was clicked: the roulette shows that category's games.
    /// </summary>
    public void GameTypeButtonClicked(GameRow_TypeButton.GameType type)
    {
        roulette.ShowCategory(type);
    }
}
