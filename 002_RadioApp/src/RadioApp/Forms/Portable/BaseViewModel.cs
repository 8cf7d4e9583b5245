using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace RadioApp.Forms.Portable
{
	/// <summary>
	/// Base of the view models: change notification for bindings, and the platform service. It adds
	/// no public property, so nothing of it is stored with a MediaItem row.
	/// </summary>
	public class BaseViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected static IGenericService GenericService => RadioApp.GenericService;

		protected void OnPropertyChanged ([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke (this, new PropertyChangedEventArgs (propertyName));
		}
	}
}
