using System.ComponentModel;

namespace MelsaRa.Shared.Lib.UI.MicroMVVM;

/// <summary>
/// Base of view models: derived setters report their changes by property name.
/// </summary>
public class ObservableObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
