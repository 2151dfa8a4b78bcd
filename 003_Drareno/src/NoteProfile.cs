/*
 * Holds one note style: its style key, display name, image path, vertical and horizontal
 * alignment, theme, colour and default flag. It is filled either by the six-argument constructor
 * or by setters, as NoteProfileLoader does. Only style and colour have getters, and those are the
 * values NoteManager reads when building a note model from a profile.
 */
using System.Windows.Media;

public sealed class NoteProfile
{
    private string name;
    private string imagePath;
    private string style;
    private AlignmentY verticalAlignment;
    private AlignmentX horizontalAlignment;
    private NoteTheme theme;
    private Color color;
    private bool isDefault;

    public NoteProfile()
    {
    }

    /// <summary>
    /// This constructor leaves color at the default Color value, all channels zero, and isDefault
    /// false; callers that need them must set them afterwards.
    /// </summary>
    public NoteProfile(string style, string name, string imagePath, AlignmentY verticalAlignment, AlignmentX horizontalAlignment, NoteTheme theme)
    {
        this.style = style;
        this.name = name;
        this.imagePath = imagePath;
        this.verticalAlignment = verticalAlignment;
        this.horizontalAlignment = horizontalAlignment;
        this.theme = theme;
    }

    public string GetStyle()
    {
        return style;
    }

    public void SetStyle(string value)
    {
        style = value;
    }

    public void SetName(string value)
    {
        name = value;
    }

    public void SetImagePath(string value)
    {
        imagePath = value;
    }

    public void SetVerticalAlignment(AlignmentY value)
    {
        verticalAlignment = value;
    }

    public void SetHorizontalAlignment(AlignmentX value)
    {
        horizontalAlignment = value;
    }

    public void SetTheme(NoteTheme value)
    {
        theme = value;
    }

    public Color GetColor()
    {
        return color;
    }

    public void SetColor(Color value)
    {
        color = value;
    }

    public void SetIsDefault(bool value)
    {
        isDefault = value;
    }
}
