namespace DownImg
{
    //Setting's members of XVVbF0
    public static partial class XVVbF0
    {
        //the Lazada account of the last authorisation
        public static string wxuPOFu9gi;

        //Lazada seller authorisation page; the code it returns goes to XUNpsB.tGCsP2Rb8A
        public static string f66Pjn5x3C()
        {
            return "https://auth.lazada.com/oauth/authorize?response_type=code&force_auth=true&redirect_uri=http://authcallback.example/&client_id=" + LazadaAPI.AppKey;
        }
    }
}
