/// <summary>
/// One line of a dialog: who speaks, the text key (localised as "dialog_text") and the bubble.
/// </summary>
public class Speech
{
    public string speaker;
    public string text;
    public string bubbleSize;

    public Speech(string speaker, string text, string bubbleSize)
    {
        this.speaker = speaker;
        this.text = text;
        this.bubbleSize = bubbleSize;
    }
}
