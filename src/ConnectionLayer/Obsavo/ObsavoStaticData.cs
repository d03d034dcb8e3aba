namespace ConnectionLayer.Obsavo
{
    /// <summary>
    /// Addresses the online connection reads besides its requests: the settings archive lies on
    /// the game server's plain HTTP host.
    /// </summary>
    public static class ObsavoStaticData
    {
        public static string DB_LINK
        {
            get { return ObsavoConnection.HTTP_HOST_URL + "/gamedb.zip"; }
        }
    }
}
