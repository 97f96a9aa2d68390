/*
 * Base class giving view models INotifyPropertyChanged. OnPropertyChanged uses the caller's member
 * name when a property setter calls it without an argument.
 */
using System.ComponentModel;

namespace WebFlashHub
{
    public class PropertyChangeBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
