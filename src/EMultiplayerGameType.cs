/// <summary>
/// Has no named members; its values come only from casts or default, which is 0.
/// </summary>
public enum EMultiplayerGameType
{
}
