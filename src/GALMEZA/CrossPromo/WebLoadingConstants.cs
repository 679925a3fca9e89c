namespace GALMEZA.CrossPromo
{
    /// <summary>
    /// Addresses on the content server: its base address and the url of a file it serves.
    /// </summary>
    public static class WebLoadingConstants
    {
        public const string FILE_KEY = "/?file=";

        public static string GetServerIP(string ipAddress, string port)
        {
            return string.Format("http://{0}:{1}", ipAddress, port);
        }

        public static string GetLoadFileURL(string serverIP, string fileName)
        {
            return serverIP + FILE_KEY + fileName;
        }
    }
}
