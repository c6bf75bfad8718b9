/*
 * Contract for a top bar control that is notified when device orientation changes.
 */
namespace DRARERIA.ViewModels.Controls.Interfaces
{
    public interface IOSTopBarControlInterface
    {
        void OrientationChanged();
    }
}
