/*
 * A category button in the game list. The static selectedButton tracks the one highlighted button:
 * a click deselects the previous button, selects this one and passes its type to the main screen.
 * Select and Deselect swap highlight and icon alphas, either instantly or by half-second fades.
 */
using UnityEngine;

public class GameRow_TypeButton : MonoBehaviour
{
	public enum GameType
	{
		Card = 0,
		Table = 1,
	}

	public static GameRow_TypeButton selectedButton;

	public GameRow_TypeButton.GameType type;

	public UILabel lbl_name;

	public UILabel lbl_gamesCount;

	public UISprite sprite_highlight;

	public UISprite sprite_ico_normal;

	public UISprite sprite_ico_selected;

	public void OnClick()
	{
		// Re-clicking the current button does nothing, so the screen is not notified twice.
		if (selectedButton == this)
		{
			return;
		}
		if (selectedButton != null)
		{
			selectedButton.Deselect(false);
		}
		// Select sets selectedButton before the screen is told, so handlers already see this
		// button as selected.
		Select(false);
		UIScreenMain.runtime.GameTypeButtonClicked(this.type);
	}

	public void Select(bool immediate = false)
	{
		selectedButton = this;
		if (!immediate)
		{
			TweenAlpha.Begin(this.sprite_highlight.gameObject, 0.5f, 1f);
			TweenAlpha.Begin(this.sprite_ico_normal.gameObject, 0.5f, 0f);
			TweenAlpha.Begin(this.sprite_ico_selected.gameObject, 0.5f, 1f);
		}
		else
		{
			this.sprite_highlight.alpha = 1f;
			this.sprite_ico_normal.alpha = 0f;
			this.sprite_ico_selected.alpha = 1f;
		}
	}

	/// <summary>
	/// Deselect leaves selectedButton alone; only Select replaces it.
	/// </summary>
	public void Deselect(bool immediate = false)
	{
		if (!immediate)
		{
			TweenAlpha.Begin(this.sprite_highlight.gameObject, 0.5f, 0f);
			TweenAlpha.Begin(this.sprite_ico_normal.gameObject, 0.5f, 1f);
			TweenAlpha.Begin(this.sprite_ico_selected.gameObject, 0.5f, 0f);
		}
		else
		{
			this.sprite_highlight.alpha = 0f;
			this.sprite_ico_normal.alpha = 1f;
			this.sprite_ico_selected.alpha = 0f;
		}
	}

	public void UpdateInfo(int gamesCount)
	{
		// Shows the count followed by a fixed suffix, e.g. 3 gives "3 игр".
		this.lbl_gamesCount.text = gamesCount + " игр";
	}
}
