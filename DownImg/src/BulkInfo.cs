/*
 * Holds the running bulk job's progress as properties that raise PropertyChanged, so bound views
 * refresh. Every setter goes through Set, which stores the value and then notifies. It notifies
 * even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DownImg
{
    /// <summary>
    /// Progress of the running bulk job (MainWindow.bkinfo), shown in MainWindow's status bar and bound
    /// by NewTaskWD.
    /// </summary>
    public class BulkInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Ints start at 0 and bools at false; the strings start at "" so bound text is never null
        /// before the first set.
        /// </summary>
        private int _ipbvalue, _ibulkErrowCount, _iDownedTongbuConut, _iAllTongbuConut;
        private string _ibulkstate = "", _ibulkType = "";
        private bool _idisplay, _ilinked, _iIsTongbuIng;

        public int ipbvalue { get { return _ipbvalue; } set { Set(ref _ipbvalue, value); } }
        public string ibulkstate { get { return _ibulkstate; } set { Set(ref _ibulkstate, value); } }
        public int ibulkErrowCount { get { return _ibulkErrowCount; } set { Set(ref _ibulkErrowCount, value); } }
        public string ibulkType { get { return _ibulkType; } set { Set(ref _ibulkType, value); } }
        public bool idisplay { get { return _idisplay; } set { Set(ref _idisplay, value); } }
        public bool ilinked { get { return _ilinked; } set { Set(ref _ilinked, value); } }
        public bool iIsTongbuIng { get { return _iIsTongbuIng; } set { Set(ref _iIsTongbuIng, value); } }
        public int iDownedTongbuConut { get { return _iDownedTongbuConut; } set { Set(ref _iDownedTongbuConut, value); } }
        public int iAllTongbuConut { get { return _iAllTongbuConut; } set { Set(ref _iAllTongbuConut, value); } }

        /// <summary>
        /// CallerMemberName fills name with the calling property's name, so ipbvalue's setter
        /// raises a change for "ipbvalue" without passing it explicitly.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null delegate to be invoked.
            PropertyChangedEventHandler h = PropertyChanged;
            if (h != null) h(this, new PropertyChangedEventArgs(name));
        }
    }
}
