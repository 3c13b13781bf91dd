/*
 * Exposes a settable image source string for a tab.
 */
namespace SolneVo.ViewModels
{
	public interface ITabProvider
	{
		string ImageSource { get; set; }
	}
}
