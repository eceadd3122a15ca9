/*
 * Wraps either an in-memory bitmap or a file path, so an image can be passed along before it is
 * loaded. A stored bitmap takes precedence over a path.
 */
using System.Drawing;
using System.Security.Permissions;

namespace Lorvolin.SOLMEVIA.QNavi.HostFunction.QNaviCommon
{
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public class SaveImageParam
    {
        string _file = null;

        Bitmap _bmp = null;

        public SaveImageParam(Bitmap bmp)
        {
            _bmp = bmp;
        }

        public SaveImageParam(string file)
        {
            _file = file;
        }

        public bool IsData()
        {
            return (_bmp != null || _file != null);
        }
        public Bitmap GetData()
        {
            // A path yields a new Bitmap on each call, while the stored bitmap is returned as is.
            return _bmp != null ? _bmp : new Bitmap(_file);
        }
    }
}
