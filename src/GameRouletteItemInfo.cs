/*
 * Holds one game entry: display name, player count, icon name, two game-type values and a
 * readiness flag. Only name and playersCount stay writable after construction.
 */
using System;

[Serializable]
public class GameRouletteItemInfo
{
	public string name;

	public int playersCount;

	public readonly string icoName;

	public readonly GameRow_TypeButton.GameType gameType;

	public readonly GlobalData.GAME_TYPE gType;

	public readonly bool isReady;

	public GameRouletteItemInfo() { }

	/// <summary>
	/// The full constructor sets every field, with isReady defaulting to true. The empty
	/// constructor leaves isReady false and the other readonly fields at their defaults.
	/// </summary>
	public GameRouletteItemInfo(string name, string icoName, GlobalData.GAME_TYPE gType, int playersCount, GameRow_TypeButton.GameType gameType, bool isReady = true) : this()
	{
		this.name = name;
		this.icoName = icoName;
		this.playersCount = playersCount;
		this.gameType = gameType;
		this.gType = gType;
		this.isReady = isReady;
	}
}
