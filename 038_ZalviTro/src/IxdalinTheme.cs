namespace ZalviTro
{
    /// <summary>
    /// The theme files ThemeSelector can load.
    /// </summary>
    public enum IxdalinTheme
    {
        Light,
        Dark
    }
}
