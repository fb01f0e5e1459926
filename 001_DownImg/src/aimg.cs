namespace DownImg
{
    class aimg
    {
        public string imgUrl ;
        public string imgName ;
        public int imgId ;
        public aimg(string _imgUrl, string _imgName, int _imgId) 
        {
            imgUrl = _imgUrl; imgName = _imgName;imgId = _imgId;
        }
    }
}
