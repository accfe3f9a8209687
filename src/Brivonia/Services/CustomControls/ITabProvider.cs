/*
 * Contract for an object that carries a settable image source string.
 */
namespace Brivonia.Services.CustomControls
{
	public interface ITabProvider
	{
		string ImageSource { get; set; }
	}
}
