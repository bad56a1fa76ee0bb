/// <summary>
/// A player known to the avatar cache of MainManager. An id of -1 means the player is not cached
/// (MainManager.GetUser answers such an entry for an unknown id).
/// </summary>
public class UserData
{
    public int id = -1;
    public string login = string.Empty;
    public string strAvaPath = string.Empty;
}
