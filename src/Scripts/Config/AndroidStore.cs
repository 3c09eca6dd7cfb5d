namespace Assets.Config
{
    /// <summary>
    /// The store the build is made for.
    /// </summary>
    public enum AndroidStore
    {
        GooglePlay,
        AmazonAppStore,
        AmazonUnderground
    }
}
