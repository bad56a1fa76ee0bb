// Stand-in for the tweening library's namespace DG.Tweening: the lobby names it in a using, nothing of it is called.
namespace DG.Tweening
{
    // A namespace with no type in it does not exist for C#, so `using DG.Tweening;` needs this one tiny type.
    internal static class NamespaceHolder { }
}
