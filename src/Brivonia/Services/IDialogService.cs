/*
 * Contract for alerts and action sheets. The two-button alert returns a bool, and the action sheet
 * returns a string.
 */
using Xamarin.Forms;
using System.Threading.Tasks;

namespace Brivonia.Services
{
	public interface IDialogService
	{
		/// <summary>
		/// Gives the service a provider of the current page.
		/// </summary>
		void SetPageProvider(IPageProvider pageProvider);

		Task DisplayAlert(string title, string message, string cancel);

		Task<bool> DisplayAlert(string title, string message, string accept, string cancel);

		Task<string> DisplayActionSheet(string title, string cancel, string destruction, params string[] buttons);
	}	
}
