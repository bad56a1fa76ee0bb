using UnityEngine;

/// <summary>
/// A gift of the catalogue as MainManager's gift cache keeps it: the gift id, its name and the
/// loaded picture.
/// </summary>
public struct GiftData
{
    public int id;
    public string name;
    public Texture2D texture;
}
