using System.ComponentModel;

namespace VIEWMODELS
{
    /// <summary>
    /// Base of the view models and slider values: raises PropertyChanged for the bindings of the
    /// views and for ObdeMex, which listens for RecordStartTime.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string strPropertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(strPropertyName));
            }
        }
    }
}
