/*
 * Exposes a current Xamarin.Forms page to services that need one.
 */
using Xamarin.Forms;

namespace Brivonia.Services
{
	public interface IPageProvider
	{
		Page CurrentPage { get; }
	}
}
