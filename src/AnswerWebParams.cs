/// <summary>
/// Reply of a server request, handed to every NetworkManager callback. text is the body the
/// server sent (or the text NetworkManager built from it).
/// </summary>
public class AnswerWebParams : System.EventArgs
{
    public string text;
}
