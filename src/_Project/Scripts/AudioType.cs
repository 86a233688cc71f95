namespace _Project.Scripts
{
    /// <summary>
    /// Unknown is the default, so an unset startMusic plays nothing.
    /// </summary>
    public enum AudioType
    {
        Unknown,
        Music,
        FlashLight
    }
}
