namespace IOGame
{
    /// <summary>
    /// A selectable skin, known by its unique id.
    /// </summary>
    public interface ISkin
    {
        int GetId();
    }
}
