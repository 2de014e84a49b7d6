/// <summary>
/// Constants for editor states: ready, login, create and edit.
/// </summary>
public class EditorState
{
    public const int Ready  = 1;
    public const int Login  = 2;
    public const int Create = 3;
    public const int Edit   = 4;
}
