using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Garlatix.MeshMonitor
{
    /// <summary>
    /// 変更通知を行う ViewModel の基底クラス
    /// </summary>
    public abstract class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores value and raises PropertyChanged when it differs from the field; returns whether
        /// it changed.
        /// </summary>
        protected bool SetValue<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// 変更を通知する ("" はすべてのプロパティ)
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
