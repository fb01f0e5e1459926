namespace DownImg
{
    /// <summary>
    /// The Lazada access token the signed calls (LazadaAPI.CreateProduct, image upload) send.
    /// </summary>
    public static class UserSession
    {
        public static string access_token;
    }
}
