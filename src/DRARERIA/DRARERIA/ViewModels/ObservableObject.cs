using DRARERIA.RestAPI;

namespace DRARERIA.ViewModels
{
    /// <summary>
    /// Base of the view models: gives them the app's session, database, device and server methods
    /// </summary>
    public abstract class ObservableObject : global::DRARERIA.ObservableObject
    {
        protected static DRARERIASession Session
        {
            get { return DRARERIA.Session; }
        }

        protected static CORADAL Dal
        {
            get { return DRARERIA.Dal; }
        }

        protected static IDevice Device
        {
            get { return DRARERIA.Device; }
        }

        protected static CRACMethods CRACMethods
        {
            get { return DRARERIA.CRACMethods; }
        }
    }
}
