// TEMPORARY compile scaffold; replaced by the real stand-in.
using System.Collections.Generic;
using System.IO;
namespace Aliyun.OSS
{
    public class OssClient
    {
        public OssClient(string endpoint, string id, string secret) { }
        public void PutObject(string bucket, string key, Stream content, ObjectMetadata metadata) { throw new System.NotImplementedException(); }
        public bool DoesBucketExist(string bucket) { throw new System.NotImplementedException(); }
    }
    public class ObjectMetadata { public long ContentLength { get; set; } public string ContentType { get; set; } public IDictionary<string, string> UserMetadata { get; } = new Dictionary<string, string>(); }
}
