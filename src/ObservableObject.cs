/*
 * Base for view-model classes; subclasses call RaisePropertyChangedEvent with the property name
 * after changing a backing field.
 */
using System.ComponentModel;

namespace DRARERIA
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged implementation
        public event PropertyChangedEventHandler PropertyChanged;
        protected void RaisePropertyChangedEvent(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
