/*
 * Supplies the height of the iOS status bar and whether to draw a background behind it, for
 * binding by the top bar control. Both getters recompute from Device.GetStatusBarHeight on every
 * read, so the backing fields only hold the last value read. OrientationChanged raises change
 * events for both properties so that bindings read them again after a rotation.
 */
using DRARERIA.ViewModels.Controls.Interfaces;
using Xamarin.Forms;

namespace DRARERIA.ViewModels.Controls
{
    public class IOSTopBarControlViewModel: ViewModels.ObservableObject, IOSTopBarControlInterface
    {
        #region Properties

        bool _showIOSStatusBarBackColor;
        public bool ShowIOSStatusBarBackColor
        {
            get {
                // True only when the current status bar height is above zero. A value set through
                // the setter is replaced on the next read.
                _showIOSStatusBarBackColor = IOSStatusBarHeight.Value > 0;
                return _showIOSStatusBarBackColor;
            }
            set {
                _showIOSStatusBarBackColor = value;
                RaisePropertyChangedEvent("ShowIOSStatusBarBackColor");
            }
        }

        GridLength _iOSStatusBarHeight;
        public GridLength IOSStatusBarHeight
        {
            get {
                _iOSStatusBarHeight = Device.GetStatusBarHeight();
                return _iOSStatusBarHeight;
            }
            set {
                _iOSStatusBarHeight = value;
                RaisePropertyChangedEvent("IOSStatusBarHeight");
            }
        }

        #endregion

        #region Helper Functions

        public void OrientationChanged()
        {
            // Wierd way to trigger it without breaking iOS's MVVM.
            if (ShowIOSStatusBarBackColor) { }
            RaisePropertyChangedEvent("ShowIOSStatusBarBackColor");
            RaisePropertyChangedEvent("IOSStatusBarHeight");
        }

        #endregion
    }
}
