// TEMPORARY compile scaffold; replaced by the real stand-in.
namespace Lazop.Api
{
    public interface ILazopClient { LazopResponse Execute(LazopRequest r); LazopResponse Execute(LazopRequest r, string accessToken); }
    public class LazopClient : ILazopClient
    {
        public LazopClient(string serverUrl, string appKey, string appSecret) { }
        public LazopResponse Execute(LazopRequest r) { throw new System.NotImplementedException(); }
        public LazopResponse Execute(LazopRequest r, string accessToken) { throw new System.NotImplementedException(); }
    }
    public class LazopRequest
    {
        public LazopRequest() { }
        public LazopRequest(string apiName) { }
        public void SetApiName(string n) { }
        public void SetHttpMethod(string m) { }
        public void AddApiParameter(string k, string v) { }
        public void AddFileParameter(string k, byte[] v) { }
    }
    public class LazopResponse { public string Body { get; set; } }
}
