/*
 * Carries one picture to fetch: its web address, the file path to write and an index.
 */
namespace DownImg
{
    class DownAContentImg
    {
        public string webpath ;
        public string filepath ;
        public int index ;
        public DownAContentImg(string _webpath, string _filepath, int _index) 
        {
            webpath = _webpath; filepath = _filepath;index = _index;
        }
    }
}
